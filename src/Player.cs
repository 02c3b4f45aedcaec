using UnityEngine;
using System.Collections;

// One lane's character: runs forward and meets the obstacles, diamonds and the finish.
public class Player : MonoBehaviour
{
	[HideInInspector]
	public Rigidbody rigd;
	[HideInInspector]
	public bool canJump;
	public GameObject trailPrefab;
	GameObject character, trail;
	void Awake ()
	{
		rigd = GetComponent<Rigidbody> ();
	}
	public void CreateObject (int index)
	{
		character = Instantiate (Singleton<PlayerPrefabList>.Instance.playerPrefabs [index], transform);
	}
	public void CreateTrail ()
	{
		trail = Instantiate (trailPrefab, transform);
	}
	public void DestroyObjectAndTrail (float delay)
	{
		Destroy (character, delay);
		Destroy (trail, delay);
	}
	public void AddForce ()
	{
		Physics.gravity = new Vector3 (0, Singleton<SceneMangerSelf>.Instance.yGravity, 0);
		rigd.AddForce (Vector3.forward * Singleton<SceneMangerSelf>.Instance.moveSpeed, ForceMode.VelocityChange);
	}
	// See-through for the invincible time after a revival.
	public void ChangeAlpha ()
	{
		StartCoroutine (Fade ());
	}
	IEnumerator Fade ()
	{
		Material material = character.GetComponent<Renderer> ().material;
		Color color = material.color;
		color.a = 0.5f;
		material.color = color;
		yield return new WaitForSeconds (Singleton<PlayerManager>.Instance.invincibleTime);
		color.a = 1f;
		material.color = color;
	}
	void OnCollisionEnter (Collision collision)
	{
		if (collision.gameObject.tag == "Ground") {
			canJump = true;
		} else if (collision.gameObject.tag == "Obstacle" && !Singleton<PlayerManager>.Instance.die) {
			Singleton<Sound>.Instance.PlayEffect (Singleton<Sound>.Instance.obstacle);
			if (Singleton<Sound>.Instance.isShake) {
				Handheld.Vibrate ();
			}
			Singleton<PlayerManager>.Instance.SetDie ();
		}
	}
	void OnCollisionExit (Collision collision)
	{
		if (collision.gameObject.tag == "Ground") {
			canJump = false;
		}
	}
	// A revived character is a trigger, so obstacles reach it here and don't kill it.
	void OnTriggerEnter (Collider other)
	{
		if (other.tag == "Diamond") {
			Singleton<GameManager>.Instance.ChangeDiamond (1);
			Singleton<UIManager>.Instance.ShowAddDiamond ();
			Singleton<Sound>.Instance.PlayEffect (Singleton<Sound>.Instance.getDiamond);
			Destroy (other.gameObject);
		} else if (other.tag == "Finish" && !rigd.isKinematic) {
			// StopMove makes every body kinematic, so the finish counts once a run.
			Singleton<PlayerManager>.Instance.SetArrived ();
		}
	}
}
