// The engine's part: builds each scene's objects, runs the frames and turns commands into input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs the game without a window: Start builds the loader and then the saved level, and each input
/// line becomes one command whose result is the text that Show returns. Build fills ui, gm, pm and
/// canvas each time a level scene loads, and Frame, Press and Show read them, so they always refer
/// to the newest level.
/// </summary>
public static class Example
{
	static UIManager ui;
	static GameManager gm;
	static PlayerManager pm;
	static Transform canvas;

	public static void Main ()
	{
		Start ();
		// Stops at the end of input, when ReadLine gives null; each reply is the screen text or
		// the list of commands.
		for (string line; (line = Console.ReadLine ()) != null;)
			Console.WriteLine (Run (line));
	}
	public static void Start ()
	{
		// Makes float.Parse and the number formats in Show and Build use a dot whatever the system
		// locale is; the UI culture, which Application.systemLanguage reads, stays as it is.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Engine.Reset ();
		Engine.BuildScene = Build;
		// The loader at build index 0 and levels 1 to 3; a load outside 0-3 only prints a message.
		SceneManager.sceneCountInBuildSettings = 4;
		Advertisement.ready = true;
		// LoadScene only records the index; the next Frame removes the old roots and calls Build.
		SceneManager.LoadScene (0);
		// The loader's Start loads the saved level, which is built at the next frame.
		Frame ();
		Frame ();
		Console.WriteLine (Show ());
	}
	public static string Run (string line)
	{
		// Runs of spaces give no empty words, so words[0] is the command and words[1] its
		// argument.
		string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		string arg = words.Length > 1 ? words [1] : "";
		switch (words.FirstOrDefault ()) {
		case "wait":
			// Each frame is 1/60 s, so seconds times 60, rounded, is the frame count: wait 1.5
			// runs 90 frames and wait 0 runs none.
			for (int i = (int)Math.Round (float.Parse (arg) * 60); i > 0; i--)
				Frame ();
			break;
		case "tap":
			Application.platform = RuntimePlatform.Android;
			// One touch that begins this frame, at the given fraction of the screen width and half
			// its height: on the 1080-wide screen, tap 0.5 touches x 540. Build prints the
			// fraction range of each lane.
			Input.touches.Add (new Touch { phase = TouchPhase.Began, position = new Vector2 (float.Parse (arg) * Screen.width, Screen.height / 2) });
			Frame ();
			break;
		case "click":
			// The platform stays set for later frames until a tap sets Android again; the mouse
			// press lasts one frame and its x is a fraction of the width, as in tap.
			Application.platform = RuntimePlatform.WindowsPlayer;
			Input.mouseDown = true;
			Input.mousePosition = new Vector3 (float.Parse (arg) * Screen.width, Screen.height / 2, 0);
			Frame ();
			break;
		case "key":
			// ToUpper lets key a, s and d name KeyCode.A, S and D.
			Input.keysDown.Add (Enum.Parse<KeyCode> (arg.ToUpper ()));
			Frame ();
			break;
		case "press":
			// The frame runs even when no button matched, so the game still moves on one frame.
			Press (arg);
			Frame ();
			break;
		case "ads":
			// Any argument but on, including none, makes later ads fail; no frame runs.
			Advertisement.ready = arg == "on";
			break;
		default:
			// Also reached for an empty line, where FirstOrDefault gives null; no frame runs and
			// Show isn't called.
			return "commands: wait SECONDS, tap X, click X, key A|S|D, press NAME, ads on|off";
		}
		return Show ();
	}
	static void Frame ()
	{
		// A tap or click is over the UI while a full-screen panel other than GamePanel is shown.
		if (EventSystem.current is EventSystem events)
			events.pointerOverUI = new[] { ui.StartPanel, ui.ShopPanel, ui.LosePanel, ui.WinPanel }.Any (p => p.activeSelf);
		Engine.Frame ();
		// Input lasts exactly one frame: it is cleared after the frame that saw it, so the next
		// command starts with none.
		Input.touches.Clear ();
		Input.mouseDown = false;
		Input.keysDown.Clear ();
	}
	/// <summary>
	/// Names from the root down, joined by slashes, such as Canvas/StartPanel/StartBtn.
	/// </summary>
	static string Path (Transform t) => t.parent == null ? t.gameObject.name : Path (t.parent) + "/" + t.gameObject.name;
	static void Press (string name)
	{
		// The leading slash makes the name match whole segments at the end of the path, and the
		// first active match in creation order wins: BuyBtn picks Message/BuyBtn, made first,
		// while TryAndBuy/BuyBtn reaches the other one.
		Button button = Engine.objects.Where (o => o.activeInHierarchy && ("/" + Path (o.transform)).EndsWith ("/" + name))
			.Select (o => o.GetComponent<Button> ()).FirstOrDefault (b => b != null);
		if (button == null) {
			Console.WriteLine ("no active button " + name);
			return;
		}
		// Selecting the button first sends OnDeselect to the handlers on the previously selected
		// object, as a real click would.
		EventSystem.current.SetSelectedGameObject (button.gameObject);
		// An exception in a listener is printed and the command loop goes on; listeners after the
		// one that threw don't run.
		try {
			button.onClick.Invoke ();
		} catch (Exception e) {
			Engine.Log (e);
		}
	}
	// The shown panels with their buttons, texts and images, the diamonds and the characters.
	public static string Show ()
	{
		string screen = "";
		for (int i = 0; i < canvas.childCount; i++)
			if (canvas.GetChild (i).gameObject.activeSelf)
				screen += canvas.GetChild (i).gameObject.name + ":" + Describe (canvas.GetChild (i)) + "\n";
		// Each player's first renderer, if there is one, is its character model, so the model's
		// name follows the position; with none, FirstOrDefault gives null and nothing is added.
		return screen + "diamonds " + gm.diamondCount + string.Concat (pm.players.Select (p => "; " + p.gameObject.name + " " + p.transform.position
			+ p.GetComponentsInChildren<Renderer> ().Select (model => " " + model.gameObject.name).FirstOrDefault ()));
	}
	/// <summary>
	/// Goes depth first in child order and skips an inactive object along with everything under it;
	/// one object can add several entries, such as a button that also has an image.
	/// </summary>
	static string Describe (Transform t)
	{
		string shown = "";
		for (int i = 0; i < t.childCount; i++) {
			GameObject o = t.GetChild (i).gameObject;
			if (!o.activeSelf)
				continue;
			if (o.GetComponent<Button> () != null)
				shown += " [" + o.name + "]";
			if (o.GetComponent<Text> () is Text text)
				shown += " " + o.name + "=\"" + text.text + "\"";
			// An image shows its sprite's name, or without a sprite its fill amount to two
			// decimals, such as SliderFace=0.25.
			if (o.GetComponent<Image> () is Image image)
				shown += " " + o.name + "=" + (image.sprite?.name ?? image.fillAmount.ToString ("0.00"));
			shown += Describe (o.transform);
		}
		return shown;
	}

	static GameObject Make (string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject (name);
		go.transform.SetParent (parent);
		go.transform.localPosition = new Vector3 (x, y, z);
		return go;
	}
	static GameObject Hidden (string name, Transform parent)
	{
		GameObject go = Make (name, parent);
		go.SetActive (false);
		return go;
	}
	static GameObject Box (string name, float x, float y, float z, Vector3 size, bool isTrigger)
	{
		GameObject go = Make (name, null, x, y, z);
		// Trailing digits are cut so that every lane shares one tag: Ground2 becomes Ground and
		// Obstacle1 becomes Obstacle, the tags Player compares; Finish stays as it is.
		go.tag = name.TrimEnd ('0', '1', '2');
		BoxCollider box = go.AddComponent<BoxCollider> ();
		box.size = size;
		box.isTrigger = isTrigger;
		return go;
	}
	static T Ui<T> (string name, Transform parent) where T : Component, new() => Make (name, parent).AddComponent<T> ();
	static Text Label (string name, Transform parent) => Ui<Text> (name, parent);
	static Button Btn (string name, Transform parent, Action onClick) => Click (Make (name, parent), onClick);
	/// <summary>
	/// Every button also plays the touch sound after its own action, so ui must be set before the
	/// first button is made.
	/// </summary>
	static Button Click (GameObject go, Action onClick)
	{
		Button button = go.AddComponent<Button> ();
		button.onClick.AddListener (onClick);
		button.onClick.AddListener (ui.PlayTouchMusic);
		return button;
	}

	// Build index 0 is the loader; level N, at build index N, has N lanes.
	static void Build (int index)
	{
		// Read before the index check; only index 0 makes a new loader, and for a level the speed,
		// jump force and gravity that Build prints come from this instance.
		SceneMangerSelf loader = Singleton<SceneMangerSelf>.Instance;
		if (index == 0) {
			loader = Make ("SceneMangerSelf").AddComponent<SceneMangerSelf> ();
			loader.moveSpeed = 10f;
			loader.jumpForce = 12f;
			loader.yGravity = -30f;
			return;
		}
		Make ("Main Camera").AddComponent<Camera> ();
		Make ("EventSystem").AddComponent<EventSystem> ();
		Sound sound = Make ("Sound").AddComponent<Sound> ();
		// Each name must match a public field of Sound, because the field is looked up by name;
		// the clip gets the same name so the printed sound shows it.
		foreach (string clip in new[] { "touchUI", "getDiamond", "jump", "obstacle", "win" })
			typeof (Sound).GetField (clip).SetValue (sound, new AudioClip { name = clip });
		// Prefabs stay out of the scene under an inactive holder; their art is blank.
		Transform prefabs = Hidden ("Prefabs", null).transform;
		PlayerPrefabList list = Make ("PlayerPrefabList").AddComponent<PlayerPrefabList> ();
		list.playerPrefabs = new List<GameObject> ();
		// Nine characters priced 0, 10, up to 80; the renderer gives Show a model name and gives
		// Player's fade a material.
		list.characterPrice = new int[9];
		for (int i = 0; i < 9; i++) {
			list.playerPrefabs.Add (Make ("Character" + i, prefabs));
			list.playerPrefabs [i].AddComponent<Renderer> ();
			list.characterPrice [i] = i * 10;
		}
		gm = Make ("GameManager").AddComponent<GameManager> ();
		gm.rewardDiamond = 20;
		ShareAndRate share = Make ("ShareAndRate").AddComponent<ShareAndRate> ();
		share.defultTxtEnglish = "Come and run the lanes with me!";
		share.defultTxtJapanese = "一緒にレーンを走ろう！";
		share.defultTxtChinese = "一起来跑道上奔跑吧！";
		share.RateUrl = "https://example.com/rate";
		share.ShareUrl = "https://example.com/share?text=";

		GameObject manager = Make ("PlayerManager");
		pm = manager.AddComponent<PlayerManager> ();
		pm.players = new List<Player> ();
		// One spawn point per lane; level N has N lanes.
		pm.bornPos = new Transform [index];
		pm.breakEffect = Make ("BreakEffect", prefabs);
		pm.effectCount = 4;
		GameObject trail = Make ("Trail", prefabs);
		string layout = "";
		for (int j = 0; j < index; j++) {
			// Lanes are 2 apart and centred on x 0, and obstacles come earlier in later lanes: for
			// level 3, x is -2, 0 and 2, the obstacles stand at z 60, 44 and 28, and each diamond
			// is 10 further on.
			float x = (j - (index - 1) / 2f) * 2f, obstacle = 60 - 16 * j;
			pm.bornPos [j] = Make ("BornPos" + j, null, x, 0.5f).transform;
			GameObject body = Make ("Player" + j, manager.transform, x, 0.5f);
			body.AddComponent<Rigidbody> ();
			body.AddComponent<BoxCollider> ();
			body.AddComponent<Player> ().trailPrefab = trail;
			// The ground spans z -10 to 110 with its top at y 0, where a unit player box at y 0.5
			// rests.
			Box ("Ground" + j, x, -0.5f, 50, new Vector3 (1.5f, 1, 120), false);
			Box ("Obstacle" + j, x, 0.5f, obstacle, Vector3.one, false);
			Box ("Diamond" + j, x, 0.5f, obstacle + 10, Vector3.one, true);
			layout += $"\n lane {j} (tap x {(float)j / index:0.##}-{(j + 1f) / index:0.##}): obstacle z {obstacle}, diamond z {obstacle + 10}";
		}
		// One trigger across all lanes, 2 units wide per lane.
		pm.endPos = Box ("Finish", 0, 1, 100, new Vector3 (2 * index, 4, 1), true).transform;
		Console.WriteLine ($"level {index} from z 0:{layout}\n finish z 100; speed {loader.moveSpeed}, jump force {loader.jumpForce}, gravity {loader.yGravity}: jump 0.2-0.6 s before an obstacle");

		// Made before any button, since Click adds ui.PlayTouchMusic to each one.
		ui = Make ("UIManager").AddComponent<UIManager> ();
		canvas = Make ("Canvas").transform;
		Transform start = Make ("StartPanel", canvas).transform;
		ui.StartPanel = start.gameObject;
		Btn ("StartBtn", start, gm.StartGame);
		Btn ("ShopBtn", start, ui.ShowShop);
		ui.settingBtn = Btn ("SettingBtn", start, ui.OnSettingBtnClick);
		ui.closeSettingBtn = Btn ("CloseSettingBtn", start, ui.OnCloseSettingBoxClick);
		ui.closeSettingBtn.gameObject.SetActive (false);
		Btn ("RateBtn", start, ui.OnRateButtonClick);
		Btn ("ShareBtn", start, ui.OnShareButtonClick);
		Btn ("LeaderboardBtn", start, ui.ShowLeaderBoard);
		ui.settingBox = Hidden ("SettingBox", start);
		Transform box = ui.settingBox.transform;
		ui.closeMusicBtn = Btn ("CloseMusicBtn", box, ui.OnCloseMusicClick);
		ui.openMusicBtn = Btn ("OpenMusicBtn", box, ui.OnOpenMusicClick);
		ui.closeShakeBtn = Btn ("CloseShakeBtn", box, ui.OnCloseShakeClick);
		ui.openShakeBtn = Btn ("OpenShakeBtn", box, ui.OnOpenShakeClick);

		ui.ShopPanel = Hidden ("ShopPanel", canvas);
		Transform shop = ui.ShopPanel.transform;
		ui.characterImgParent = Make ("Characters", shop);
		ui.CharaterSprites = new Sprite [9];
		for (int i = 0; i < 9; i++) {
			ui.CharaterSprites [i] = new Sprite { name = "character" + i };
			PropButton prop = Make ("Character" + i, ui.characterImgParent.transform).AddComponent<PropButton> ();
			// The prop's own OnClick runs before the touch sound.
			Click (prop.gameObject, prop.OnClick);
			Ui<Image> ("Image", prop.transform);
			Ui<Image> ("Mask", prop.transform).sprite = new Sprite { name = "lock" };
			prop.priceTxt = Label ("Price", prop.transform);
		}
		ui.diamondTxt = Label ("DiamondTxt", shop);
		ui.getDiamondBtn = Btn ("GetDiamondBtn", shop, gm.OnGetDiamondClick).gameObject;
		Btn ("TestBtn", shop, ui.TestBtn);
		Btn ("CloseShopBtn", shop, () => ui.HideUI (ui.ShopPanel));
		ui.messageBox = Hidden ("MessageBox", shop);
		Transform message = Make ("Message", ui.messageBox.transform).transform;
		ui.msgBoxImg = Ui<Image> ("Img", message);
		ui.msgBoxPrice = Label ("Price", message);
		Btn ("BuyBtn", message, ui.OnBuyBtnClick);
		Transform tryAndBuy = Make ("TryAndBuy", message).transform;
		Btn ("TryBtn", tryAndBuy, ui.OnTryBtnClick);
		Btn ("BuyBtn", tryAndBuy, ui.OnBuyBtnClick);

		ui.GamePanel = Hidden ("GamePanel", canvas);
		Transform game = ui.GamePanel.transform;
		ui.levelTxt = Label ("LevelTxt", game);
		ui.currentLevelTxt = Label ("CurrentLevelTxt", game);
		ui.nextLevelTxt = Label ("NextLevelTxt", game);
		ui.sliderFace = Ui<Image> ("SliderFace", game);
		ui.countDownTxt = Label ("CountDown", game);
		ui.countDownTxt.gameObject.SetActive (false);
		ui.gaide = Hidden ("Guide", game);

		ui.LosePanel = Hidden ("LosePanel", canvas);
		Transform lose = ui.LosePanel.transform;
		ui.loseLevelTxt = Label ("LevelTxt", lose);
		Transform levelBox = Make ("LevelBox", lose).transform;
		Label ("Txt_Current", levelBox);
		Label ("Txt_Next", levelBox);
		Label ("Txt_Percent", levelBox);
		Ui<Image> ("SliderFace", Make ("SliderBg", levelBox).transform);
		Btn ("RestartBtn", lose, loader.LoadScene);
		Transform rewardBox = Make ("RewardBox", lose).transform;
		Btn ("ContinueBtn", rewardBox, gm.OnContinueClick);
		Btn ("GetRewardBtn", rewardBox, gm.OnGetRewardClick);

		ui.WinPanel = Hidden ("WinPanel", canvas);
		ui.winLevelTxt = Label ("LevelTxt", ui.WinPanel.transform);
		Btn ("NextBtn", ui.WinPanel.transform, () => {
			loader.AddSceneIndex ();
			loader.LoadScene ();
		});
		// Under the inactive prefab holder, so neither Show nor the frame loop sees it.
		ui.addDiamondPrefab = Ui<Image> ("AddDiamond", prefabs).gameObject;
		Label ("Txt", ui.addDiamondPrefab.transform).text = "+1";
	}
}
