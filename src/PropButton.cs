/*
 * Handles a shop character button. Clicking an unlocked one saves it as the chosen character and
 * enlarges it until it is deselected, while clicking a locked one opens the purchase box.
 */
using UnityEngine ;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class PropButton : MonoBehaviour,IDeselectHandler
{
	[HideInInspector]
	public bool isUnlock;
	public ButtonType buttonType;
	public Text priceTxt;
	public enum ButtonType{
		CharacterBtn
	}
	//prop button's event
	public void OnClick(){
		if(this.isUnlock){
			switch(this.buttonType){
			case ButtonType.CharacterBtn:
				// The button's position among its siblings is the character index.
				PlayerPrefs.SetInt(Const.PlayerPrefsCharacterIndex,this.transform.GetSiblingIndex());
				this.transform.localScale=Vector3.one*1.2f;
				break;
			}	
		}else{
			Singleton<UIManager>.Instance.OnProductClick(this.transform.GetSiblingIndex());
			
		}
			
	}
	public void OnDeselect(BaseEventData eventData){
		this.transform.localScale=Vector3.one;
	}

}
