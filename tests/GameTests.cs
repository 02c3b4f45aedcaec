/*
 * Drives the example game end to end: each test feeds text commands to Example.Run, then checks
 * scene state, the Unity singletons, PlayerPrefs and the text collected from the console. Play
 * restarts the example before running its commands, while Then continues the current session, and
 * both return all output written since the test began. Every test shares process-wide state (the
 * console writer, PlayerPrefs, the singletons, the UI culture), so parallel runs are turned off
 * and the constructor resets that state before each test.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using DynamicFogAndMist;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each test plays the example's scenes through its commands, as a user types them.
public class GameTests
{
	/// <summary>
	/// Collects every console write from the constructor on, so Play and Then return the whole
	/// session's text, not just the latest commands.
	/// </summary>
	readonly StringWriter output = new StringWriter ();
	/// <summary>
	/// Expression-bodied, so each use fetches the instance afresh instead of keeping one from
	/// before a restart.
	/// </summary>
	static UIManager UI => Singleton<UIManager>.Instance;
	static PlayerManager Players => Singleton<PlayerManager>.Instance;
	static GameManager Game => Singleton<GameManager>.Instance;

	public GameTests ()
	{
		// Clears the saved level, diamonds, settings and purchases so no earlier test's values
		// carry over.
		PlayerPrefs.DeleteAll ();
		// Replaces the process-wide writer, which is one reason parallel test runs had to be
		// turned off.
		Console.SetOut (output);
	}
	string Play (params string[] commands)
	{
		// A second Play in one test starts over, so anything it shows must come from saved
		// PlayerPrefs.
		Example.Start ();
		return Then (commands);
	}
	string Then (params string[] commands)
	{
		foreach (string command in commands)
			Console.WriteLine (Example.Run (command));
		return output.ToString ();
	}
	/// <summary>
	/// The path is relative to root; activeSelf reads only the object's own flag, and a path that
	/// is not found throws rather than returning false.
	/// </summary>
	static bool Shown (GameObject root, string path) => root.transform.Find (path).gameObject.activeSelf;
	static Transform Shop (int index) => UI.characterImgParent.transform.GetChild (index);
	static Renderer Model (int lane) => Players.players [lane].GetComponentsInChildren<Renderer> () [0];
	/// <summary>
	/// A lane counts as jumped while its rigidbody moves upward, so a wait of about a second lets
	/// the last jump settle before the next check.
	/// </summary>
	static bool[] Jumped () => Players.players.Select (p => p.rigd.velocity.y > 0).ToArray ();

	[Fact]
	public void FirstStartLoadsLevelOneAndALaterStartTheSavedLevel ()
	{
		Play ();
		Assert.Equal (1, SceneManager.GetActiveScene ().buildIndex);
		// The saved level is read at start, and level 3 is expected to bring three players.
		PlayerPrefs.SetInt (Const.PlayerPrefsSceneIndex, 3);
		Play ();
		Assert.Equal (3, Players.players.Count);
	}

	[Fact]
	public void StartButtonBeginsARunAndTheSliderFollowsTheDistance ()
	{
		Play ("press StartBtn", "wait 2");
		Assert.True (UI.GamePanel.activeSelf && !UI.StartPanel.activeSelf);
		float z = Players.players [0].transform.position.z;
		Assert.InRange (z, 19f, 21f);
		// The fill tracks the distance over 100 units, so z = 20 gives about 0.2.
		Assert.Equal (z / 100f, UI.sliderFace.fillAmount, 0.01f);
	}

	[Fact]
	public void TapsClicksAndKeysJumpOnlyTheirLane ()
	{
		PlayerPrefs.SetInt (Const.PlayerPrefsSceneIndex, 3);
		Play ("key A");
		Assert.Equal (new[] { true, false, false }, Jumped ());
		Then ("wait 1", "key S");
		Assert.Equal (new[] { false, true, false }, Jumped ());
		Then ("wait 1", "key D");
		Assert.Equal (new[] { false, false, true }, Jumped ());
		// Keys jump their lane even before the run starts, but this tap, made before StartBtn,
		// moves no one.
		Then ("wait 1", "tap 0.5");
		Assert.Equal (new[] { false, false, false }, Jumped ());
		Then ("press StartBtn", "tap 0.5");
		// The tap's value picks a lane by screen position: 0.5 is the middle of three and 0.1 the
		// first, while with one lane a tap at 0.9 still jumps lane 0.
		Assert.Equal (new[] { false, true, false }, Jumped ());
		Then ("wait 0.9", "click 0.1");
		Assert.Equal (new[] { true, false, false }, Jumped ());
		PlayerPrefs.SetInt (Const.PlayerPrefsSceneIndex, 1);
		Play ("press StartBtn", "tap 0.9");
		Assert.True (Jumped () [0]);
	}

	[Fact]
	public void SettingsSwitchMusicAndShakeAndKeepThem ()
	{
		Play ("press SettingBtn", "press CloseMusicBtn", "press CloseShakeBtn");
		// The restart clears the panels, so the switched-off state has to come back from
		// PlayerPrefs.
		Play ("press SettingBtn");
		Assert.False (Singleton<Sound>.Instance.isPlayMusic || Singleton<Sound>.Instance.isShake);
		Assert.True (UI.openMusicBtn.gameObject.activeSelf && UI.openShakeBtn.gameObject.activeSelf);
	}

	[Fact]
	public void MusicOffMutesTheEffectsAndShakeOffStopsTheVibration ()
	{
		PlayerPrefs.SetInt (Const.PlayerPrefsMusic, 0);
		PlayerPrefs.SetInt (Const.PlayerPrefsShake, 0);
		string shown = Play ("press StartBtn", "wait 6");
		Assert.True (Players.die);
		Assert.DoesNotContain ("sound", shown);
		Assert.DoesNotContain ("Vibrate", shown);
	}

	[Fact]
	public void ShopShowsPicturesLocksPricesAndDiamonds ()
	{
		PlayerPrefs.SetInt (Const.PlayerPrefsDiamond, 35);
		PlayerPrefs.SetString (Const.PlayerPrefsBuyInfor, "110000000");
		string shown = Play ("press ShopBtn");
		Assert.Contains ("[Character1] Image=character1 Price=\"10\" [Character2] Image=character2 Mask=lock Price=\"20\"", shown);
		Assert.Contains ("DiamondTxt=\"35\"", shown);
	}

	[Fact]
	public void FogTypesOfThePlusGroup ()
	{
		Assert.All (Enum.GetValues<FOG_TYPE> (), type => Assert.True (type.isPlus ()));
		// Every defined value passes, so 3 can only fail here if it is not one of them.
		Assert.False (((FOG_TYPE)3).isPlus ());
	}

	[Fact]
	public void DeathAtTheObstacleShowsTheLosePanelAndBreaksTheCharacters ()
	{
		string shown = Play ("press StartBtn", "wait 6");
		Assert.Contains ("sound obstacle\nVibrate", shown);
		Assert.Contains ("LosePanel: LevelTxt=\"1\" Txt_Current=\"1\" Txt_Next=\"2\" Txt_Percent=\"58%\" SliderFace=0.59 [ContinueBtn]", Example.Show ());
		Assert.False (Players.players [0].rigd.isKinematic);
		// The character is still physical when death is first shown and becomes kinematic about
		// 0.2 s later, when its model has 4 children.
		Then ("wait 0.2");
		Assert.True (Players.players [0].rigd.isKinematic);
		Assert.Equal (4, Players.players [0].transform.childCount);
	}

	[Fact]
	public void ContinueAfterTheAdRevivesSeeThroughUntilTheCountdownOrAFirstTap ()
	{
		Play ("press StartBtn", "wait 6.3", "press ContinueBtn");
		Collider body = Players.players [0].GetComponent<Collider> ();
		Assert.Equal ("2", UI.countDownTxt.text);
		// Half alpha and a trigger collider mark the revived, see-through state until the
		// countdown reaches GO!.
		Assert.Equal (0.5f, Model (0).material.color.a);
		Assert.True (body.isTrigger);
		Then ("wait 3.1");
		Assert.Equal ("GO!", UI.countDownTxt.text);
		Assert.Equal (1f, Model (0).material.color.a);
		Assert.False (body.isTrigger);
		// A tap during the countdown ends the see-through state early.
		Play ("press StartBtn", "wait 6.3", "press ContinueBtn", "wait 1", "tap 0.5");
		Assert.False (Players.players [0].GetComponent<Collider> ().isTrigger);
	}

	[Fact]
	public void RewardComesAfterAFinishedAdThenOnlyRestart ()
	{
		PlayerPrefs.SetInt (Const.PlayerPrefsSceneIndex, 2);
		// With no ad finished the reward is withheld; after "ads on" the same button grants 20 and
		// leaves only RestartBtn.
		Play ("press StartBtn", "wait 4.6", "ads off", "press GetRewardBtn");
		Assert.Equal (0, Game.diamondCount);
		Then ("ads on", "press GetRewardBtn");
		Assert.Equal (20, PlayerPrefs.GetInt (Const.PlayerPrefsDiamond));
		Assert.True (Shown (UI.LosePanel, "RestartBtn") && !Shown (UI.LosePanel, "RewardBox"));
	}

	[Fact]
	public void WithoutAnAdOnlyRestartWhichLoadsTheLevelAgain ()
	{
		Play ("press StartBtn", "ads off", "wait 6");
		Assert.False (Shown (UI.LosePanel, "RewardBox"));
		Then ("press RestartBtn");
		Assert.True (UI.StartPanel.activeSelf && !UI.LosePanel.activeSelf);
	}

	[Fact]
	public void ATimelyTapClearsTheObstaclePicksUpTheDiamondAndWins ()
	{
		// At 5.5 s the tap clears the obstacle and the diamond is then picked up, so the saved
		// count becomes 1.
		Play ("press StartBtn", "wait 5.5", "tap 0.5", "wait 1.5");
		Assert.Equal (1, PlayerPrefs.GetInt (Const.PlayerPrefsDiamond));
		Assert.DoesNotContain (Engine.objects, o => o.name == "Diamond0");
		Then ("wait 0.8");
		// The newest child of GamePanel is the effect from the pickup, checked part way through
		// its fade while it rises.
		GameObject added = UI.GamePanel.transform.GetChild (UI.GamePanel.transform.childCount - 1).gameObject;
		Assert.InRange (added.GetComponent<Image> ().color.a, 0.1f, 0.9f);
		Assert.True (added.transform.localPosition.y > 0);
		Then ("wait 0.2");
		Assert.DoesNotContain (added, Engine.objects);
		// Only the last sound line of the whole session counts, so earlier sounds cannot satisfy
		// it.
		Assert.EndsWith ("sound win", Then ("wait 2").Split ('\n').Last (line => line.StartsWith ("sound")));
		Assert.True (UI.WinPanel.activeSelf);
		Then ("press NextBtn");
		Assert.Equal (2, SceneManager.GetActiveScene ().buildIndex);
	}

	[Fact]
	public void AfterTheLastLevelNextLoadsLevelOne ()
	{
		PlayerPrefs.SetInt (Const.PlayerPrefsSceneIndex, 3);
		// Three taps clear level 3, the last level, and Next wraps back to build index 1.
		Play ("press StartBtn", "wait 2.4", "tap 0.9", "wait 1.6", "tap 0.5", "wait 1.6", "tap 0.1", "wait 4.5", "press NextBtn");
		Assert.Equal (1, SceneManager.GetActiveScene ().buildIndex);
	}

	[Fact]
	public void BuyingTakesEnoughDiamondsAndTheNextRunUsesTheCharacter ()
	{
		PlayerPrefs.SetInt (Const.PlayerPrefsDiamond, 15);
		// 15 diamonds fall short of Character2's 20, so the message box opens and nothing is
		// spent; Character1 costs 10 and leaves 5.
		Play ("press ShopBtn", "press Character2", "press BuyBtn");
		Assert.True (UI.messageBox.activeSelf);
		Assert.Equal (15, Game.diamondCount);
		Then ("press Character1", "press BuyBtn");
		Assert.False (UI.messageBox.activeSelf || Shown (Shop (1).gameObject, "Mask"));
		Assert.Equal ("5", UI.diamondTxt.text);
		Then ("press CloseShopBtn", "press StartBtn");
		Assert.Equal ("Character1", Model (0).gameObject.name);
		// The restart reads the purchase back from PlayerPrefs.
		Play ();
		Assert.Equal (new[] { 1, 1, 0 }, Game.CharacterBuyInfor.Take (3));
	}

	[Fact]
	public void SelectingABoughtCharacterAndItsDeselection ()
	{
		PlayerPrefs.SetString (Const.PlayerPrefsBuyInfor, "110000000");
		Play ("press ShopBtn", "press Character1");
		Assert.Equal (1, PlayerPrefs.GetInt (Const.PlayerPrefsCharacterIndex));
		// The selected character is shown at 1.2 scale, and picking another brings it back to 1.
		Assert.Equal (1.2f, Shop (1).localScale.x, 0.001f);
		Then ("press Character0");
		Assert.Equal (0, PlayerPrefs.GetInt (Const.PlayerPrefsCharacterIndex));
		Assert.Equal (1f, Shop (1).localScale.x);
	}

	[Fact]
	public void ALockedCharacterOpensThePurchaseBoxWithTryOnlyForThreeToEightWhileAnAdIsReady ()
	{
		Play ("press ShopBtn", "press Character2");
		Assert.Equal ("20", UI.msgBoxPrice.text);
		Assert.False (Shown (UI.messageBox, "Message/TryAndBuy"));
		// Character8 falls in the three-to-eight range, so with an ad ready it offers a try
		// instead of a buy.
		Then ("press Character8");
		Assert.True (Shown (UI.messageBox, "Message/TryAndBuy") && !Shown (UI.messageBox, "Message/BuyBtn"));
		Then ("ads off", "press Character8");
		Assert.True (Shown (UI.messageBox, "Message/BuyBtn"));
	}

	[Fact]
	public void TryingACharacterRunsWithItUnbought ()
	{
		Play ("press ShopBtn", "press Character5", "press TryBtn");
		Assert.True (UI.GamePanel.activeSelf && !UI.ShopPanel.activeSelf);
		Assert.Equal ("Character5", Model (0).gameObject.name);
		Assert.Equal (0, Game.CharacterBuyInfor [5]);
	}

	[Fact]
	public void ShopGivesDiamondsForAnAdAndForTheTestButton ()
	{
		Play ("press ShopBtn", "press GetDiamondBtn");
		Assert.Equal ("20", UI.diamondTxt.text);
		Then ("press TestBtn");
		Assert.Equal (10020, PlayerPrefs.GetInt (Const.PlayerPrefsDiamond));
		Then ("ads off", "press ShopBtn");
		Assert.False (UI.getDiamondBtn.activeSelf);
	}

	[Fact]
	public void RateShareAndLeaderboardOpenWhatTheyAreFor ()
	{
		Assert.Contains ("OpenURL https://example.com/rate\n", Play ("press RateBtn", "press LeaderboardBtn"));
		Assert.Contains ("ShowLeaderboardUI", output.ToString ());
		ShareAndRate share = Singleton<ShareAndRate>.Instance;
		CultureInfo culture = CultureInfo.CurrentUICulture;
		// Each UI culture has to pick its own default text, which is escaped into the share link.
		foreach (var (name, text) in new[] { ("ja-JP", share.defultTxtJapanese), ("zh-CN", share.defultTxtChinese), ("en-US", share.defultTxtEnglish) }) {
			CultureInfo.CurrentUICulture = new CultureInfo (name);
			Assert.Contains ("OpenURL https://example.com/share?text=" + Uri.EscapeDataString (text) + "\n", Play ("press ShareBtn"));
		}
		CultureInfo.CurrentUICulture = culture;
	}
}
