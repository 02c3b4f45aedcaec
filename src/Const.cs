/// <summary>
/// PlayerPrefs keys.
/// </summary>
public static class Const
{
	public const string PlayerPrefsCharacterIndex = "CharacterIndex";
	public const string PlayerPrefsSceneIndex = "SceneIndex";
	public const string PlayerPrefsMusic = "Music";
	public const string PlayerPrefsShake = "Shake";
	public const string PlayerPrefsDiamond = "Diamond";
	/// <summary>
	/// Saved as one 0 or 1 per character, as GameManager writes it with string.Concat of its int
	/// array.
	/// </summary>
	public const string PlayerPrefsBuyInfor = "BuyInfor";
}
