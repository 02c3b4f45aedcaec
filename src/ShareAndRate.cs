/*
 * Picks the share text for the device language at Start; simplified Chinese and Japanese get their
 * own text, and every other language falls back to English.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareAndRate : Singleton<ShareAndRate>
{
	[HideInInspector]
	public string defultTxt;
	public string defultTxtChinese;
	public string defultTxtEnglish;
	public string defultTxtJapanese;
	public string ShareUrl;
	public string RateUrl;
	private void Start(){
		switch(Application.systemLanguage.ToString()){
			case "ChineseSimplified":
				this.defultTxt=defultTxtChinese;
				break;
			case "Japanese":
				this.defultTxt=defultTxtJapanese;
				break;
			default:
				this.defultTxt=defultTxtEnglish;
				break;
		}	
	}
}
