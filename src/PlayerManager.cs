/*
 * Runs the lane characters of a level. It gathers the Player children in Awake, and StartGame
 * spawns their models and launches them. Each frame it turns taps, clicks or keys into upward
 * impulses on the matching lane and reports progress along z to the UI slider. SetDie, SetArrived
 * and SetRevive switch between dying, finishing and reviving. The die flag blocks input, while
 * hasCollider and invincibleTime carry the grace period after a revive, during which players pass
 * through objects without gravity until SetPhysic restores them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class PlayerManager : Singleton<PlayerManager>
{
	/// <summary>
	/// Filled from child Player components in Awake; list order is hierarchy order and sets each
	/// player's lane index for taps, debug keys and bornPos.
	/// </summary>
	public List<Player> players;
	/// <summary>
	/// Remembered by StartGame so SetRevive can recreate the same character.
	/// </summary>
	int characterIndex;
	//生成的个数
	int playerCount;
	//玩家死亡的标志
	[HideInInspector]
	public bool die;
	/// <summary>
	/// False only between SetRevive and the end of the grace period; while it is false, the first
	/// input restores physics early.
	/// </summary>
	[HideInInspector]
	//可以跳跃的标志
	public bool hasCollider;
	/// <summary>
	/// Grace period length in seconds, read by WaitPhysic; UIManager.Update counts this same field
	/// down while the countdown text is shown.
	/// </summary>
	[HideInInspector]
	//无敌的时间
	public float invincibleTime = 3f;
	// 出生点
	public Transform[] bornPos;
	// 终点
	public Transform endPos;

	public GameObject breakEffect;

	/// <summary>
	/// Number of break pieces spawned per player on death.
	/// </summary>
	public int effectCount;

	/// <summary>
	/// Last z of the first player, used for the progress slider and as the z at which SetRevive
	/// respawns everyone.
	/// </summary>
	float Zpos;
	protected override void Awake ()
	{
		base.Awake ();
		hasCollider = true;
		//引用玩家组件
		InitePlayers ();
	}
	void InitePlayers ()
	{
		// GetComponentsInChildren also returns a Player on this object itself, and by default it
		// skips inactive children.
		Player[] childPlayers = transform.GetComponentsInChildren<Player> ();
		for (int i = 0; i < childPlayers.Length; i++) {
			players.Add (childPlayers [i]);
		}
	}
	public void StartGame (int CharacterIndex)
	{
		this.characterIndex = CharacterIndex;
		// Each player builds its model, then its trail, then gets its initial push.
		for (int i = 0; i < players.Count; i++) {
			players [i].CreateObject (CharacterIndex);
			players [i].CreateTrail ();
			players [i].AddForce ();
		}

	}
	void Start ()
	{
		// Cached here, after Awake has filled the list; the lane math in Update divides by this
		// count.
		this.playerCount = players.Count;
	}

	void Update ()
	{	
		#region 触摸输入   
		// Touch input is read only on Android and iOS players; several fingers can each start a
		// jump in the same frame.
		if (Application.platform == RuntimePlatform.Android||Application.platform==RuntimePlatform.IPhonePlayer) {
			// While dead, returning here also skips the slider update at the end of Update, so the
			// progress stays at its value from before death.
			if(die){
				return;
			}
			int tapCount = Input.touchCount;
			for (int i = 0; i < tapCount; i++) {
				if (Input.GetTouch (i).phase == TouchPhase.Began) {
					// Touches over UI elements are ignored so button taps don't also jump.
					if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(i).fingerId)) {
						//归一化位置 
						Vector3 touchPos = Camera.main.ScreenToViewportPoint (Input.GetTouch (i).position);
						// With one player the whole screen is its lane, so any tap jumps it
						// without checking canJump.
						if (this.playerCount == 1) {
							if (!hasCollider) {
								print (1);
								SetPhysic (this.players [0]);
								hasCollider = true;
							}
							this.players [0].rigd.AddForce (Vector3.up * Singleton<SceneMangerSelf>.Instance.jumpForce, ForceMode.Impulse);
							Singleton<Sound>.Instance.PlayEffect (Singleton<Sound>.Instance.jump);
						} else {
							// The screen is split into equal vertical strips, one per player: with
							// three players each strip is 1/3 wide, so a tap at viewport x 0.5
							// falls in strip 1 (0.333 < 0.5 < 0.667). The comparisons are strict,
							// so a tap exactly on a boundary jumps no one.
							float perPosWidth = 1f / playerCount;
							for (int j = 0; j < this.playerCount; j++) {
								// A tap during the grace period ends it for all lanes at once:
								// each player gets solid collision and gravity back and canJump is
								// set, and hasCollider is raised only after the last lane so every
								// lane gets handled.
								if (!hasCollider) {
									SetPhysic (this.players [j]);
									players [j].canJump = true;		
									if (j == playerCount - 1) {
										hasCollider = true;
									}
								}
								if (touchPos.x > j * perPosWidth && touchPos.x < (j + 1) * perPosWidth && this.players [j].canJump) {
									this.players [j].rigd.AddForce (Vector3.up * Singleton<SceneMangerSelf>.Instance.jumpForce, ForceMode.Impulse);
									Singleton<Sound>.Instance.PlayEffect (Singleton<Sound>.Instance.jump);
								}
							}
						}
					}
				}
			}
		}
		#endregion
		#region 鼠标输入  
		// Mouse input mirrors the touch branch on the Windows editor and player and the macOS
		// editor.
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer||Application.platform==RuntimePlatform.OSXEditor) {
			if (die) {
				return;
			}
			if (Input.GetMouseButtonDown (0)) {
				if (!EventSystem.current.IsPointerOverGameObject ()) {
					Vector3 touchPos = Camera.main.ScreenToViewportPoint (Input.mousePosition);
					if (playerCount == 1) {
						if (!hasCollider) {
							SetPhysic (this.players [0]);
							hasCollider = true;
						}
						this.players [0].rigd.AddForce (Vector3.up * Singleton<SceneMangerSelf>.Instance.jumpForce, ForceMode.Impulse);
						Singleton<Sound>.Instance.PlayEffect (Singleton<Sound>.Instance.jump);	
						} else {
						float perPosWidth = 1f / playerCount;
						for (int j = 0; j < this.playerCount; j++) {
							if (!hasCollider) {
								//Player从不可触碰时间后进行物理效果转换
								SetPhysic (this.players [j]);			
								players [j].canJump = true;		
								if (j == playerCount - 1) {
									hasCollider = true;
								}
							}
							if (touchPos.x > j * perPosWidth && touchPos.x < (j + 1) * perPosWidth && this.players [j].canJump) {
								this.players [j].rigd.AddForce (Vector3.up * Singleton<SceneMangerSelf>.Instance.jumpForce, ForceMode.Impulse);
								Singleton<Sound>.Instance.PlayEffect (Singleton<Sound>.Instance.jump);
							}
						}
					}

				}
			}
		}	
		#endregion
		#region 调试输入


		// Keys A, S and D jump lanes 0, 1 and 2 directly, where that lane has a character.
		if (Input.GetKeyDown (KeyCode.A)) {
			// Debug keys are read on every platform and skip the UI and canJump checks that taps
			// use.
			if (die) {
				return;
			}
			this.players [0].rigd.AddForce (Vector3.up * Singleton<SceneMangerSelf>.Instance.jumpForce, ForceMode.Impulse);
		}
		if(Input.GetKeyDown(KeyCode.S) && players.Count > 1){
			if (die) {
				return;
			}
			this.players [1].rigd.AddForce (Vector3.up * Singleton<SceneMangerSelf>.Instance.jumpForce, ForceMode.Impulse);
		}
		if (Input.GetKeyDown (KeyCode.D) && players.Count > 2) {
			if (die) {
				return;
			}
			this.players [2].rigd.AddForce (Vector3.up * Singleton<SceneMangerSelf>.Instance.jumpForce, ForceMode.Impulse);
		}
		#endregion

		// Progress is measured from the first player's lane only.
		Zpos = players[0].transform.position.z;

		// Example: start z 0, end z 100 and player z 25 give a fill of 25/100 = 0.25.
		Singleton<UIManager>.Instance.UpdateGameSlider (Zpos-bornPos[0].position.z, endPos.position.z - bornPos[0].position.z);
	}
		
	/// <summary>
	/// The lose panel is shown at once, while StopMove and the break effects both wait 0.2 s, the
	/// same delay passed to DestroyObjectAndTrail.
	/// </summary>
	public void SetDie ()
	{
		die = true;
		Singleton<UIManager>.Instance.ShowLosePanel ();

		foreach (var item in players) {
			item.DestroyObjectAndTrail (0.2f);	
			// The coroutine is started by name, so renaming CreatBreakEffect breaks this call
			// without a compile error.
			StartCoroutine ("CreatBreakEffect", item.transform);
		}
		// Invoke by name likewise depends on the StopMove method name.
		Invoke ("StopMove", 0.2f);
	}
	public void SetArrived ()
	{
		// Freezes the players at once, unlike SetDie, which waits 0.2 s.
		StopMove ();
		Singleton<UIManager>.Instance.ShowWinPanel ();
		Singleton<Sound>.Instance.PlayEffect (Singleton<Sound>.Instance.win);
	}
	public void StopMove ()
	{
		//stop move
		foreach (var item in players) {
			// Kinematic bodies ignore forces and gravity, so the players stop where they are.
			item.rigd.isKinematic = true;
		}
		
	}
	IEnumerator CreatBreakEffect (Transform parent)
	{
		yield return new WaitForSeconds (0.2f);
		// Made kinematic and a trigger so the dead player neither moves nor blocks other bodies.
		parent.GetComponent<Rigidbody> ().isKinematic = true;
		parent.GetComponent<Collider> ().isTrigger = true;
		// One random offset of up to 0.5 units per axis is drawn per call, so all effectCount
		// pieces spawn at the same point as children of the player.
		float x = Random.Range (-0.5f, 0.5f);
		float y = Random.Range (-0.5f, 0.5f);
		float z = Random.Range (-0.5f, 0.5f);
		for (int i = 0; i < effectCount; i++) {
			Instantiate (breakEffect, parent.position + new Vector3 (x, y, z), Quaternion.identity, parent);
		}
	}
	public void SetRevive ()
	{
		// Swaps the lose panel for the game panel and starts the countdown that UIManager shows.
		Singleton<UIManager>.Instance.HideUI (Singleton<UIManager>.Instance.LosePanel);
		Singleton<UIManager>.Instance.OpenUI (Singleton<UIManager>.Instance.GamePanel);
		Singleton<UIManager>.Instance.ShowCountDown ();

		for (int i = 0; i < players.Count; i++) {
			// Each player becomes a trigger with no gravity for the grace period, then is moved
			// back to its lane.
			players [i].GetComponent<Rigidbody> ().isKinematic = true;
			players [i].GetComponent<Rigidbody> ().isKinematic = false;
			players[i].GetComponent<Collider>().isTrigger=true;
			players[i].GetComponent<Rigidbody>().useGravity=false;
			// Keeps the lane's x and y from bornPos but the z reached before dying, so the run
			// resumes at that distance; bornPos needs an entry for every player.
			Vector3 bornpos = bornPos [i].position;
			bornpos.z = Zpos;
			players [i].transform.position = bornpos;
			players [i].CreateObject (characterIndex);
			players [i].CreateTrail ();
			players [i].AddForce ();
			players[i].ChangeAlpha();

			// Each player gets its own WaitPhysic coroutine, which restores solid physics after
			// invincibleTime seconds.
			StartCoroutine ("WaitPhysic", players [i]);
		}
		die = false;
		// Lets the first input during the grace period restore physics early, as handled in
		// Update.
		hasCollider = false;
	}
	IEnumerator WaitPhysic(Player player){
		yield return new WaitForSeconds(invincibleTime);
		SetPhysic(player);
		hasCollider=true;
	}
	/// <summary>
	/// 更改玩家的物理开关
	/// </summary>
	/// <param name="player">Player</param>
	void SetPhysic(Player player){
		// Reverses the grace-period state that SetRevive set.
		player.GetComponent<Collider>().isTrigger=false;
		player.GetComponent<Rigidbody>().useGravity=true;
	}
}
