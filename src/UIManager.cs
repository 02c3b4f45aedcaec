/*
 * Drives the game's panels: start, game, shop with its purchase box, settings, win and lose. Other
 * components call into it, such as PlayerManager for progress, countdown and end panels, and it
 * reads diamonds and ownership from GameManager and prices from PlayerPrefabList. Level numbers
 * come from the active scene's build index. Whether a Unity Ads rewarded video is ready decides
 * which buy and continue buttons appear, and Update counts down PlayerManager's shared
 * invincibleTime while the countdown text is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using DG.Tweening;
public class UIManager : Singleton<UIManager>
{
	//general panel
	public GameObject StartPanel, ShopPanel, GamePanel, LosePanel, WinPanel, gaide, settingBox;
	//all iamge in ShopPanel
	public Sprite[] CharaterSprites;
	//obtain character's button
	public GameObject characterImgParent;
	//purchase's message box
	public GameObject messageBox;
	//Prefab for adding diamond
	public GameObject addDiamondPrefab;
	//顶部Image
	public GameObject getDiamondBtn;
	//image in message box
	public Image msgBoxImg, sliderFace;
	//message box's price value
	public Text msgBoxPrice;
	//diamond's count 
	public Text diamondTxt;
	//Level's number
	public Text levelTxt, winLevelTxt, loseLevelTxt, currentLevelTxt, nextLevelTxt;
	//count down
	public Text countDownTxt;
	//打开设置面板的Image
	public Button settingBtn, closeSettingBtn, closeShakeBtn, openShakeBtn, closeMusicBtn, openMusicBtn;
	//open index
	[HideInInspector]
	public int openIndex;
	/// <summary>
	/// Level labels are filled once at Start from the active scene's build index.
	/// </summary>
	private void Start(){
		UpdateLevelTxt ();
	}
	private void Update(){
		// The countdown text's visibility is what drives the timer; ShowCountDown turns it on.
		if (countDownTxt.gameObject.activeInHierarchy) {
			Singleton<PlayerManager>.Instance.invincibleTime -= Time.deltaTime;
			if (Singleton<PlayerManager>.Instance.invincibleTime > 0) {
				// Truncation shows whole seconds: 2.7 s left displays 2, and 0.4 s displays 0.
				countDownTxt.text = ((int)(Singleton<PlayerManager>.Instance.invincibleTime)).ToString ();
			} else {
				// GO! stays for about one second, until the timer drops below -1 and the text
				// hides itself.
				countDownTxt.text ="GO!";
			if(Singleton<PlayerManager>.Instance.invincibleTime<-1){
				HideUI(countDownTxt.gameObject);
				}
			}
		}
	}
	public void OnSettingBtnClick(){
		settingBtn.gameObject.SetActive(false);
		closeSettingBtn.gameObject.SetActive(true);
		settingBox.SetActive(true);
		// When music is saved as on, the close-music button is shown so a click turns music off;
		// shake follows the same pattern.
		if(PlayerPrefs.GetInt(Const.PlayerPrefsMusic)==1){
			openMusicBtn.gameObject.SetActive(false);
			closeMusicBtn.gameObject.SetActive(true);
		}else{
			openMusicBtn.gameObject.SetActive(true);
			closeMusicBtn.gameObject.SetActive(false);
		}
		if(PlayerPrefs.GetInt(Const.PlayerPrefsShake)==1){
			openShakeBtn.gameObject.SetActive(false);
			closeShakeBtn.gameObject.SetActive(true);
		}else{
			openShakeBtn.gameObject.SetActive(true);
			closeShakeBtn.gameObject.SetActive(false);
		}
	}
	public void TestBtn(){
		// Adds 10000 diamonds through GameManager and refreshes the label.
		Singleton<GameManager>.Instance.ChangeDiamond(10000);
		UpdateDiamondCount();
	}
	public void OnCloseSettingBoxClick(){
		settingBox.SetActive(false);
		closeSettingBtn.gameObject.SetActive(false);
		settingBtn.gameObject.SetActive(true);
	}
	public void OnCloseMusicClick(){
		closeMusicBtn.gameObject.SetActive(false);
		openMusicBtn.gameObject.SetActive(true);
		Singleton<Sound>.Instance.SetMusicOff();
	}
	public void OnOpenMusicClick(){
		closeMusicBtn.gameObject.SetActive(true);
		openMusicBtn.gameObject.SetActive(false);
		Singleton<Sound>.Instance.SetMusicOn();
	}
	public void OnCloseShakeClick(){
		closeShakeBtn.gameObject.SetActive(false);
		openShakeBtn.gameObject.SetActive(true);
		Singleton<Sound>.Instance.SetShakeOff();
	}
	public void OnOpenShakeClick(){
		closeShakeBtn.gameObject.SetActive(true);
		openShakeBtn.gameObject.SetActive(false);
		Singleton<Sound>.Instance.SetShakeOn();
	}
	public void PlayTouchMusic(){	
		Singleton<Sound>.Instance.PlayEffect(Singleton<Sound>.Instance.touchUI);
	}
	public void OnTryBtnClick(){
		Singleton<GameManager>.Instance.OnTryClick();
	}
	#region Start Panel's Event
	void ShowGaide(){
		// The guide is shown only in the scene with build index 1.
		if(SceneManager.GetActiveScene().buildIndex == 1){
			gaide.SetActive(true);
		}else{
			gaide.SetActive(false);
		}
	}
	public void StartGame(){
		HideUI (this.StartPanel);
		OpenUI (this.GamePanel);	
		IniteGamePanel();
		ShowGaide();
	}
	/// <summary>
	/// Inites the game panel.
	/// </summary>
	void IniteGamePanel()
	{
		// Level numbers are build indices: in scene 4 the panel reads 4, and the next level reads
		// 5.
		currentLevelTxt.text = SceneManager.GetActiveScene ().buildIndex.ToString ();
		nextLevelTxt.text = (SceneManager.GetActiveScene ().buildIndex+1).ToString ();
		sliderFace.fillAmount = 0f;
	}
	#endregion
	#region Game Panel
	/// <summary>
	/// Shows the add diamond animation
	/// </summary>
	public void ShowAddDiamond()
	{
		// The popup is parented to the game panel, rises to 200 in local y and fades its image and
		// label to transparent white over one second.
		GameObject go = Instantiate (addDiamondPrefab,this.GamePanel.transform);
		go.transform.DOLocalMoveY (200, 1f).SetEase (Ease.InQuint);
		Color endColor = Color.white;
		endColor.a = 0f;
		go.GetComponent<Image> ().DOColor (endColor, 1).SetEase (Ease.InQuint);
		// Only the label tween destroys the object; the other tweens share its one-second
		// duration, so they finish together.
		go.transform.GetChild (0).GetComponent<Text> ().DOColor (endColor, 1).SetEase (Ease.InQuint).OnComplete(delegate() {
			//执行完动画效果将动画对象删除
			Destroy (go);
		});
	}
	public void UpdateGameSlider(float current,float all)
	{
		// Fraction of the run covered, e.g. 25 of 100 gives 0.25; ShowLosePanel later reads this
		// value back as the percentage.
		sliderFace.fillAmount = current/all;
	}
	void UpdateLevelTxt(){
		levelTxt.text=SceneManager.GetActiveScene().buildIndex.ToString();
		winLevelTxt.text = SceneManager.GetActiveScene().buildIndex.ToString();
		loseLevelTxt.text = SceneManager.GetActiveScene().buildIndex.ToString();
	}
	public void ShowCountDown()
	{
		OpenUI(countDownTxt.gameObject);
	}
	#endregion
	/// <summary>
	/// Shop Panel's Event
	/// </summary>
	#region Shop Panel
	public void ShowShop(){
		// Refreshes images, lock state, prices and diamond count each time the shop opens, and
		// hides the get-diamond button unless a rewarded video is ready.
		OpenUI(this.ShopPanel);
		HideUI(this.messageBox);
		SetcharacterImg();
		UpdatePropBtn();
		UpdateDiamondCount();
		getDiamondBtn.SetActive(Advertisement.IsReady("rewardedVideo"));
	}
	public void SetcharacterImg(){
		for (int i = 0; i < CharaterSprites.Length; i++) {
			// Child i of characterImgParent must be the button for sprite i, and each needs a
			// child named Image.
			characterImgParent.transform.GetChild (i).Find ("Image").GetComponent<Image> ().sprite = CharaterSprites [i];
		}
	}


	public void UpdatePropBtn(){	
		// A value of 1 marks a bought character; any other value leaves the Mask shown and the
		// button locked.
		int[] buyInfor = Singleton<GameManager>.Instance.CharacterBuyInfor;
		for (int i = 0; i < buyInfor.Length; i++) {
			Transform go = characterImgParent.transform.GetChild (i);
			go.Find ("Mask").gameObject.SetActive (buyInfor [i] != 1);
			go.GetComponent<PropButton> ().isUnlock = buyInfor [i] == 1;
			// Prices come from PlayerPrefabList at the same index as the button.
			go.GetComponent<PropButton> ().priceTxt.text = Singleton<PlayerPrefabList>.Instance.characterPrice [i].ToString();
		}
	}
	public void UpdateDiamondCount(){
		diamondTxt.text = Singleton<GameManager>.Instance.diamondCount.ToString();
	}
	public void OnProductClick(int index){
		OpenUI (this.messageBox);
		msgBoxImg.sprite = CharaterSprites [index];
		msgBoxPrice.text = Singleton<PlayerPrefabList>.Instance.characterPrice [index].ToString ();
        // Remembered so OnBuyBtnClick knows which character to buy.
        openIndex = index;
		// Characters 3 to 8 inclusive offer a try-and-buy button instead of plain buy, but only
		// while a rewarded video is ready.
		if(index>=3 && index <=8 && Advertisement.IsReady("rewardedVideo"))
		{
			messageBox.transform.Find("Message/BuyBtn").gameObject.SetActive(false);
			messageBox.transform.Find("Message/TryAndBuy").gameObject.SetActive(true);
		}else{
			messageBox.transform.Find("Message/BuyBtn").gameObject.SetActive(true);
			messageBox.transform.Find("Message/TryAndBuy").gameObject.SetActive(false);
		}
	}
	public void OnBuyBtnClick(){
		// Buying needs at least the price: 300 diamonds buy a 300 character and leave 0, while 299
		// makes the click do nothing.
		if (Singleton<GameManager>.Instance.diamondCount >= Singleton<PlayerPrefabList>.Instance.characterPrice[openIndex]) {
			Singleton<GameManager>.Instance.ChangeDiamond(-Singleton<PlayerPrefabList>.Instance.characterPrice[openIndex]);
			Singleton<GameManager>.Instance.ChangeBuyInfor(openIndex);
			// The new character is saved as the selected one right away.
			PlayerPrefs.SetInt(Const.PlayerPrefsCharacterIndex,this.openIndex);
			HideUI(messageBox);
			// Refreshing afterwards unlocks the new button and shows the reduced balance.
			UpdatePropBtn();
			UpdateDiamondCount();
		}
	}
	#endregion
	//显示排行榜
	public void ShowLeaderBoard(){
		// Opens the platform leaderboard UI through Unity's Social API.
		Social.ShowLeaderboardUI();
	}
	//展示胜利的面板
	/// <summary>
	/// Shows the win panel.
	/// </summary>
	public void ShowWinPanel()
	{
		HideUI (this.GamePanel);
		OpenUI (this.WinPanel);
	}
	/// <summary>
	/// Shows the lose panel.
	/// </summary>
	public void ShowLosePanel()
	{
		HideUI (this.GamePanel);
		OpenUI (this.LosePanel);
		// Copies the level numbers and progress fill from the game panel; progress of 0.567 shows
		// as 56% because the percentage is truncated.
		LosePanel.transform.Find ("LevelBox").Find ("Txt_Current").GetComponent<Text> ().text = currentLevelTxt.text;
		LosePanel.transform.Find ("LevelBox").Find ("Txt_Next").GetComponent<Text> ().text = nextLevelTxt.text;
		LosePanel.transform.Find ("LevelBox").Find ("Txt_Percent").GetComponent<Text>().text = ((int)(sliderFace.fillAmount*100)).ToString()+"%";
		LosePanel.transform.Find("LevelBox").Find("SliderBg").Find("SliderFace").GetComponent<Image>().fillAmount=sliderFace.fillAmount;
		if (Advertisement.IsReady ("rewardedVideo")&&!Singleton<GameManager>.Instance.hadGetReward) {
			//则检查广告是否准备好了，并且玩家是否已经观看过广告，来决定玩家可否从失败界面有获看广告继续游戏的机会。
			LosePanel.transform.Find ("RestartBtn").gameObject.SetActive (false);
			LosePanel.transform.Find ("RewardBox").gameObject.SetActive (true);
			// Past half the run the player is offered continue; at exactly 0.5 or below, the other
			// reward button is shown instead.
			if(sliderFace.fillAmount>0.5f){
				LosePanel.transform.Find("RewardBox").Find("ContinueBtn").gameObject.SetActive(true);
				LosePanel.transform.Find("RewardBox").Find("GetRewardBtn").gameObject.SetActive(false);
			}else{
				LosePanel.transform.Find("RewardBox").Find("ContinueBtn").gameObject.SetActive(false);
				LosePanel.transform.Find("RewardBox").Find("GetRewardBtn").gameObject.SetActive(true);
			}
		} else {
			//否则只有Restart的选项
			LosePanel.transform.Find("RestartBtn").gameObject.SetActive (true);
			LosePanel.transform.Find ("RewardBox").gameObject.SetActive (false);
		}
	}
	public void ShowRestart(){
		// Falls back to the restart-only layout, the same one used when no reward is available.
		LosePanel.transform.Find ("RestartBtn").gameObject.SetActive (true);
		LosePanel.transform.Find ("RewardBox").gameObject.SetActive (false);
	}

	#region Public Methods
	public void OpenUI(GameObject panel)
	{
		panel.SetActive(true);
	}

	public void HideUI (GameObject panel)
	{
		panel.SetActive(false);
	}
 

	public void OnRateButtonClick()
    {
		Application.OpenURL(Singleton<ShareAndRate>.Instance.RateUrl);
    }
    public void OnShareButtonClick()
    {
		// The share text is percent-escaped before it is appended, so spaces become %20 and the
		// URL stays well formed.
		Application.OpenURL(Singleton<ShareAndRate>.Instance.ShareUrl+System.Uri.EscapeDataString(Singleton<ShareAndRate>.Instance.defultTxt));
    }

	#endregion
}
