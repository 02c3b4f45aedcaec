// Stand-in for the fog asset's enum: the members that FOG_TYPE_Ext names.
namespace DynamicFogAndMist
{
	public enum FOG_TYPE { DesktopFogPlusWithSkyHaze, MobileFogSimple, MobileFogBasic }
}
