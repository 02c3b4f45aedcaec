/*
 * Plays sound effects through an AudioSource added in Awake, and keeps the music and shake
 * switches saved in PlayerPrefs as 1 or 0. Settings load before the source is created, and missing
 * keys default to on and are written back.
 */
using UnityEngine;

public class Sound : Singleton<Sound>
{
	public AudioClip touchUI, getDiamond, jump, obstacle, win;
	public bool isPlayMusic;
	public bool isShake;
	AudioSource m_effectSound;
	protected override void Awake ()
	{
		base.Awake ();
		IniteSetting ();
		m_effectSound = this.gameObject.AddComponent<AudioSource> ();
	}
	private void IniteSetting()
	{
		if (PlayerPrefs.HasKey (Const.PlayerPrefsMusic)) {
			if(PlayerPrefs.GetInt (Const.PlayerPrefsMusic)==1){
				this.isPlayMusic = true;
			}else{
				this.isPlayMusic=false;
			}
		} else {
			// A first launch saves 1 so later reads, such as UIManager's settings box, find the
			// key.
			this.isPlayMusic = true;
			PlayerPrefs.SetInt (Const.PlayerPrefsMusic,1);
		}
		if(PlayerPrefs.HasKey(Const.PlayerPrefsShake)){
			if(PlayerPrefs.GetInt (Const.PlayerPrefsShake)==1){
				this.isShake = true;
			}else{
				this.isShake=false;
			}
		} else {
			this.isShake = true;
			PlayerPrefs.SetInt (Const.PlayerPrefsShake,1);
		}
	}
	public void SetMusicOn(){
		print ("musicOn");
		this.isPlayMusic = true;
		PlayerPrefs.SetInt (Const.PlayerPrefsMusic,1);
	}
	public void SetMusicOff(){
		print("musicOff");
		this.isPlayMusic=false;
		PlayerPrefs.SetInt (Const.PlayerPrefsMusic,0);
	}
	public void SetShakeOn(){
		print("shakeOn");
		this.isShake=true;
		PlayerPrefs.SetInt (Const.PlayerPrefsShake,1);
	}
	public void SetShakeOff(){
		print("shakeOff");
		this.isShake=false;
		PlayerPrefs.SetInt(Const.PlayerPrefsShake,0);
	}
	public float EffectVolume {
		// Valid only after Awake has created the source.
		get { return m_effectSound.volume; }
		set { m_effectSound.volume = value; }
	}

	public void PlayEffect (AudioClip audioClip)
	{
		// The music switch also mutes every effect played here.
		if(!this.isPlayMusic){
			return;
		}
		m_effectSound.PlayOneShot (audioClip);
	}
}
