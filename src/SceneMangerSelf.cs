using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneMangerSelf : Singleton<SceneMangerSelf>
{
	public SceneColor[] sceneColors;

	//player's move speed
	public float moveSpeed;
	public float jumpForce;
	public float yGravity;
	void Start(){
		DontDestroyOnLoad(this.gameObject);
		// Build index 0 holds this loader, so levels start at 1.
		if(!PlayerPrefs.HasKey(Const.PlayerPrefsSceneIndex)){
			PlayerPrefs.SetInt(Const.PlayerPrefsSceneIndex,1);
		}
		LoadScene();
	}
	public void LoadScene(){
		SceneManager.LoadScene(PlayerPrefs.GetInt(Const.PlayerPrefsSceneIndex));
	}
	public void AddSceneIndex(){
		int index =PlayerPrefs.GetInt(Const.PlayerPrefsSceneIndex);
		// After the last level comes level 1; scene 0 is never chosen because 1 is added after.
		if(index>=SceneManager.sceneCountInBuildSettings-1){
			index=0;
		}
		PlayerPrefs.SetInt(Const.PlayerPrefsSceneIndex,index+1);
	}
}
/// <summary>
/// scene's color
/// </summary>
[System.Serializable]
public class SceneColor
{
	public Color FogColor;
	public Color GroundColor;
	public Color CharacterColor;
}
