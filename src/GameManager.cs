using UnityEngine;
using UnityEngine.Advertisements;

// Keeps the diamonds and the bought characters, and gives the rewards of the ads.
public class GameManager : Singleton<GameManager>
{
	[HideInInspector]
	public int diamondCount;
	//1 where the character is bought
	[HideInInspector]
	public int[] CharacterBuyInfor;
	[HideInInspector]
	public bool hadGetReward;
	//diamonds that one ad gives
	public int rewardDiamond;
	void Start ()
	{
		diamondCount = PlayerPrefs.GetInt (Const.PlayerPrefsDiamond);
		// Saved as one digit a character, "100000000" at first.
		string buyInfor = PlayerPrefs.GetString (Const.PlayerPrefsBuyInfor);
		CharacterBuyInfor = new int[Singleton<PlayerPrefabList>.Instance.characterPrice.Length];
		for (int i = 0; i < CharacterBuyInfor.Length; i++) {
			CharacterBuyInfor [i] = i == 0 || (i < buyInfor.Length && buyInfor [i] == '1') ? 1 : 0;
		}
	}
	public void ChangeDiamond (int count)
	{
		diamondCount += count;
		PlayerPrefs.SetInt (Const.PlayerPrefsDiamond, diamondCount);
	}
	public void ChangeBuyInfor (int index)
	{
		CharacterBuyInfor [index] = 1;
		PlayerPrefs.SetString (Const.PlayerPrefsBuyInfor, string.Concat (CharacterBuyInfor));
	}
	public void StartGame ()
	{
		Singleton<UIManager>.Instance.StartGame ();
		Singleton<PlayerManager>.Instance.StartGame (PlayerPrefs.GetInt (Const.PlayerPrefsCharacterIndex));
	}
	// A run with the character that the purchase box shows, which stays unbought.
	public void OnTryClick ()
	{
		ShowRewardedAd (delegate {
			Singleton<UIManager>.Instance.HideUI (Singleton<UIManager>.Instance.ShopPanel);
			Singleton<UIManager>.Instance.StartGame ();
			Singleton<PlayerManager>.Instance.StartGame (Singleton<UIManager>.Instance.openIndex);
		});
	}
	public void OnContinueClick ()
	{
		ShowRewardedAd (delegate {
			hadGetReward = true;
			Singleton<PlayerManager>.Instance.SetRevive ();
		});
	}
	public void OnGetRewardClick ()
	{
		ShowRewardedAd (delegate {
			hadGetReward = true;
			ChangeDiamond (rewardDiamond);
			Singleton<UIManager>.Instance.ShowRestart ();
		});
	}
	public void OnGetDiamondClick ()
	{
		ShowRewardedAd (delegate {
			ChangeDiamond (rewardDiamond);
			Singleton<UIManager>.Instance.UpdateDiamondCount ();
		});
	}
	// The reward comes only when the ad was watched to the end.
	void ShowRewardedAd (System.Action reward)
	{
		ShowOptions options = new ShowOptions ();
		options.resultCallback = delegate(ShowResult result) {
			if (result == ShowResult.Finished) {
				reward ();
			}
		};
		Advertisement.Show ("rewardedVideo", options);
	}
}
