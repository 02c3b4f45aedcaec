// Stand-in for the Unity engine: a plain replacement of what the game and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		public static List<GameObject> objects = new List<GameObject> ();
		// Called with a build index when that scene loads; the example builds its objects.
		public static Action<int> BuildScene;
		internal static List<(MonoBehaviour owner, IEnumerator body, float wake)> routines = new ();
		internal static List<(GameObject target, float time)> doomed = new ();

		public static void Reset ()
		{
			objects.ForEach (o => o.destroyed = true);
			objects.Clear ();
			routines.Clear ();
			doomed.Clear ();
			SceneManager.pending = -1;
		}
		// One frame: a pending scene load, Awake, Start, Update, physics, coroutines, then destroys.
		public static void Frame ()
		{
			Time.frameCount++;
			if (SceneManager.pending >= 0) {
				foreach (GameObject o in objects.Where (o => o.transform.parent == null && !o.kept).ToList ())
					Remove (o);
				SceneManager.active.buildIndex = SceneManager.pending;
				SceneManager.pending = -1;
				BuildScene (SceneManager.active.buildIndex);
			}
			List<MonoBehaviour> scripts = Active<MonoBehaviour> ();
			foreach (MonoBehaviour s in scripts.Where (s => !s.awoken)) {
				s.awoken = true;
				s.Send ("Awake");
			}
			foreach (MonoBehaviour s in scripts.Where (s => !s.started)) {
				s.started = true;
				s.Send ("Start");
			}
			foreach (MonoBehaviour s in scripts.Where (s => s.gameObject.activeInHierarchy))
				s.Send ("Update");
			Physics.Simulate ();
			var due = routines.Where (r => r.wake <= Time.time + 1e-4f).ToList ();
			routines.RemoveAll (due.Contains);
			foreach (var r in due.Where (r => !r.owner.gameObject.destroyed))
				Resume (r.owner, r.body);
			var gone = doomed.Where (d => d.time <= Time.time + 1e-4f).ToList ();
			doomed.RemoveAll (gone.Contains);
			foreach (var d in gone)
				Remove (d.target);
		}
		internal static List<T> Active<T> () => objects.Where (o => o.activeInHierarchy).SelectMany (o => o.components.OfType<T> ()).ToList ();
		static void Remove (GameObject go)
		{
			go.destroyed = true;
			objects.Remove (go);
			go.transform.SetParent (null);
			foreach (Transform child in go.transform.children.ToList ())
				Remove (child.gameObject);
		}
		internal static void Resume (MonoBehaviour owner, IEnumerator body)
		{
			try {
				if (body.MoveNext ())
					routines.Add ((owner, body, Time.time + ((body.Current as WaitForSeconds)?.seconds ?? 0)));
			} catch (Exception e) {
				Log (e);
			}
		}
		// A script's exception is printed and the frame goes on, as in Unity.
		public static void Log (Exception e)
		{
			e = e is TargetInvocationException ? e.InnerException : e;
			Console.WriteLine (e.GetType ().Name + ": " + e.Message);
		}
	}

	public class Object
	{
		public string name;
		internal bool destroyed;
		/// <summary>
		/// Scripts on the copy get Awake at the next Engine.Frame, not during the call as in Unity.
		/// </summary>
		public static GameObject Instantiate (GameObject original, Transform parent = null) => original.Clone (parent);
		public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation, Transform parent)
		{
			GameObject go = original.Clone (parent);
			go.transform.position = position;
			return go;
		}
		/// <summary>
		/// Takes only a GameObject, while Unity's Destroy can also remove a single component.
		/// </summary>
		public static void Destroy (GameObject obj, float t = 0f) => Engine.doomed.Add ((obj, Time.time + t));
		public static void DontDestroyOnLoad (GameObject target) => target.kept = true;
		public static T FindObjectOfType<T> () => Engine.Active<T> ().FirstOrDefault ();
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public Transform transform;
		internal List<Component> components = new List<Component> ();
		internal bool kept;
		bool active = true;
		public GameObject (string name = "GameObject")
		{
			this.name = name;
			transform = AddComponent<Transform> ();
			Engine.objects.Add (this);
		}
		public bool activeSelf => active;
		public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// Only flips the flag: unlike Unity, no OnEnable or OnDisable is sent, and a script first
		/// activated here gets Awake at the next frame.
		/// </summary>
		public void SetActive (bool value) => active = value;
		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();
		public T AddComponent<T> () where T : Component, new()
		{
			T c = new T ();
			c.gameObject = this;
			components.Add (c);
			return c;
		}
		public void SendMessage (string methodName, object value)
		{
			foreach (MonoBehaviour s in components.OfType<MonoBehaviour> ().ToList ())
				s.Send (methodName, value);
		}
		internal GameObject Clone (Transform parent)
		{
			// The copy keeps the original's name, while Unity adds (Clone) to it.
			GameObject go = new GameObject (name) { tag = tag, active = active };
			go.transform.SetParent (parent);
			go.transform.localPosition = transform.localPosition;
			go.transform.localScale = transform.localScale;
			foreach (Component c in components.Where (c => c != transform))
				go.components.Add (c.CloneTo (go));
			foreach (Transform child in transform.children)
				child.gameObject.Clone (go.transform);
			return go;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public T GetComponent<T> () => gameObject.GetComponent<T> ();
		// Depth first, this object first; inactive objects are left out.
		public T[] GetComponentsInChildren<T> () => gameObject.activeInHierarchy
			? gameObject.components.OfType<T> ().Concat (transform.children.SelectMany (c => c.GetComponentsInChildren<T> ())).ToArray ()
			: new T[0];
		internal Component CloneTo (GameObject go)
		{
			Component c = (Component)MemberwiseClone ();
			c.gameObject = go;
			c.Cloned ();
			return c;
		}
		internal virtual void Cloned ()
		{
		}
	}

	public class Transform : Component
	{
		public Transform parent { get; private set; }
		internal List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 position {
			// Unlike Unity, parents' rotation and scale are ignored: the world position is just
			// the sum of local positions.
			get => parent == null ? localPosition : parent.position + localPosition;
			set => localPosition = parent == null ? value : value - parent.position;
		}
		public int childCount => children.Count;
		public Transform GetChild (int index) => children [index];
		public int GetSiblingIndex () => parent == null ? 0 : parent.children.IndexOf (this);
		// Keeps the local position.
		public void SetParent (Transform p)
		{
			// Unity's SetParent keeps the world position by default instead.
			parent?.children.Remove (this);
			parent = p;
			p?.children.Add (this);
		}
		public Transform Find (string path)
		{
			Transform t = this;
			foreach (string part in path.Split ('/'))
				if ((t = t.children.FirstOrDefault (c => c.gameObject.name == part)) == null)
					return null;
			return t;
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool awoken, started;
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		public static void print (object message) => Console.WriteLine (message);
		internal void Send (string message, object arg = null)
		{
			MethodInfo m = GetType ().GetMethod (message, Any);
			try {
				m?.Invoke (this, arg == null ? null : new[] { arg });
			} catch (Exception e) {
				Engine.Log (e);
			}
		}
		public void StartCoroutine (IEnumerator routine) => Engine.Resume (this, routine);
		public void StartCoroutine (string methodName, object value) => StartCoroutine ((IEnumerator)GetType ().GetMethod (methodName, Any).Invoke (this, new[] { value }));
		public void Invoke (string methodName, float time) => StartCoroutine (Delay (methodName, time));
		IEnumerator Delay (string methodName, float time)
		{
			yield return new WaitForSeconds (time);
			Send (methodName);
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds (float seconds) => this.seconds = seconds;
	}

	public static class Time
	{
		public static int frameCount;
		public static float deltaTime => 1f / 60f;
		/// <summary>
		/// Time advances 1/60 s per frame, not with the real clock as in Unity.
		/// </summary>
		public static float time => frameCount / 60f;
	}

	public class HideInInspector : Attribute
	{
	}

	// Bodies have a mass of 1, so an impulse and a velocity change are the same.
	public enum ForceMode { Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;
		bool kinematic;
		internal HashSet<Collider> touching = new HashSet<Collider> ();
		public bool isKinematic {
			get => kinematic;
			set {
				kinematic = value;
				if (value)
					velocity = Vector3.zero;
			}
		}
		public void AddForce (Vector3 force, ForceMode mode)
		{
			if (!kinematic)
				velocity += force;
		}
	}

	public class Collider : Component
	{
		public bool isTrigger;
		public Vector3 size = Vector3.one;
	}

	public class BoxCollider : Collider
	{
	}

	public class Collision
	{
		public GameObject gameObject;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3 (0, -9.81f, 0);
		/// <summary>
		/// Boxes stay axis aligned and unscaled, and only the moving body is told of a meeting;
		/// Unity sends trigger and collision messages to both objects and also sends OnTriggerStay
		/// and OnTriggerExit, which this stub never does.
		/// </summary>
		internal static void Simulate ()
		{
			List<Collider> colliders = Engine.Active<Collider> ();
			foreach (Rigidbody body in Engine.Active<Rigidbody> ().Where (b => !b.isKinematic)) {
				if (body.useGravity)
					body.velocity += gravity * Time.deltaTime;
				body.transform.position += body.velocity * Time.deltaTime;
				Collider mine = body.GetComponent<Collider> ();
				foreach (Collider other in colliders.Where (c => mine != null && c != mine)) {
					bool trigger = mine.isTrigger || other.isTrigger;
					Vector3 d = body.transform.position - other.transform.position;
					// How far the two boxes reach into each other on each axis.
					Vector3 overlap = (mine.size + other.size) * 0.5f - new Vector3 (Math.Abs (d.x), Math.Abs (d.y), Math.Abs (d.z));
					bool meets = overlap.x > 0 && overlap.y > 0 && overlap.z > 0;
					if (meets && !trigger) {
						// Pushed out along the shallowest axis, so a falling body rests on the top.
						Vector3 p = body.transform.position, v = body.velocity;
						if (overlap.y <= overlap.x && overlap.y <= overlap.z)
							(p.y, v.y) = (p.y + Math.Sign (d.y) * overlap.y, 0);
						else if (overlap.z <= overlap.x)
							(p.z, v.z) = (p.z + Math.Sign (d.z) * overlap.z, 0);
						else
							(p.x, v.x) = (p.x + Math.Sign (d.x) * overlap.x, 0);
						body.transform.position = p;
						body.velocity = v;
					}
					// Only a start or a stop of meeting is sent.
					if (!(meets ? body.touching.Add (other) : body.touching.Remove (other)))
						continue;
					if (trigger && meets)
						body.gameObject.SendMessage ("OnTriggerEnter", other);
					else if (!trigger)
						body.gameObject.SendMessage (meets ? "OnCollisionEnter" : "OnCollisionExit", new Collision { gameObject = other.gameObject });
				}
			}
		}
	}

	public class Material
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public Material material = new Material ();
		internal override void Cloned () => material = new Material { color = material.color };
	}

	public class Sprite : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		public float volume = 1f;
		/// <summary>
		/// Prints the clip's name instead of playing it.
		/// </summary>
		public void PlayOneShot (AudioClip clip) => Console.WriteLine ("sound " + clip.name);
	}

	public class Camera : Component
	{
		public static Camera main => FindObjectOfType<Camera> ();
		public Vector3 ScreenToViewportPoint (Vector3 p) => new Vector3 (p.x / Screen.width, p.y / Screen.height, p.z);
	}

	public static class Screen
	{
		public static int width = 1080, height = 1920;
	}

	public enum KeyCode { A, D, S }
	public enum TouchPhase { Began }
	public enum RuntimePlatform { OSXEditor, WindowsPlayer, WindowsEditor, IPhonePlayer, Android }
	public enum SystemLanguage { ChineseSimplified, English, Japanese }

	public struct Touch
	{
		public TouchPhase phase;
		public int fingerId;
		public Vector2 position;
	}

	// The example fills it for one frame.
	public static class Input
	{
		public static List<Touch> touches = new List<Touch> ();
		public static bool mouseDown;
		public static Vector3 mousePosition;
		public static HashSet<KeyCode> keysDown = new HashSet<KeyCode> ();
		public static int touchCount => touches.Count;
		public static Touch GetTouch (int index) => touches [index];
		public static bool GetMouseButtonDown (int button) => button == 0 && mouseDown;
		public static bool GetKeyDown (KeyCode key) => keysDown.Contains (key);
	}

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage {
			get {
				string culture = CultureInfo.CurrentUICulture.Name;
				return culture.StartsWith ("ja") ? SystemLanguage.Japanese
					: culture is "zh-CN" or "zh-SG" || culture.StartsWith ("zh-Hans") ? SystemLanguage.ChineseSimplified
					: SystemLanguage.English;
			}
		}
		public static void OpenURL (string url) => Console.WriteLine ("OpenURL " + url);
	}

	public static class Handheld
	{
		public static void Vibrate () => Console.WriteLine ("Vibrate");
	}

	public static class Social
	{
		public static void ShowLeaderboardUI () => Console.WriteLine ("ShowLeaderboardUI");
	}

	// Kept in a file in the working folder, so a later start sees what an earlier one saved.
	public static class PlayerPrefs
	{
		const string Path = "PlayerPrefs.txt";
		static Dictionary<string, string> Load () => File.Exists (Path) ? File.ReadAllLines (Path).Select (l => l.Split ('=', 2)).ToDictionary (p => p [0], p => p [1]) : new ();
		static void Save (IEnumerable<KeyValuePair<string, string>> prefs) => File.WriteAllLines (Path, prefs.Select (p => p.Key + "=" + p.Value));
		public static bool HasKey (string key) => Load ().ContainsKey (key);
		public static int GetInt (string key) => int.Parse (GetString (key, "0"));
		public static string GetString (string key, string defaultValue = "") => Load ().GetValueOrDefault (key, defaultValue);
		public static void SetInt (string key, int value) => SetString (key, value.ToString ());
		public static void SetString (string key, string value) => Save (Load ().Where (p => p.Key != key).Append (KeyValuePair.Create (key, value)));
		public static void DeleteAll () => Save (new Dictionary<string, string> ());
	}

	public static class Random
	{
		static System.Random random = new System.Random ();
		public static float Range (float min, float max) => min + (float)random.NextDouble () * (max - min);
	}

	public struct Quaternion
	{
		public static Quaternion identity => new Quaternion ();
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2 (float x, float y) => (this.x, this.y) = (x, y);
		public static implicit operator Vector3 (Vector2 v) => new Vector3 (v.x, v.y, 0);
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
		public static Vector3 zero => new Vector3 (0, 0, 0);
		public static Vector3 one => new Vector3 (1, 1, 1);
		public static Vector3 up => new Vector3 (0, 1, 0);
		public static Vector3 forward => new Vector3 (0, 0, 1);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float f) => new Vector3 (a.x * f, a.y * f, a.z * f);
		public override string ToString () => FormattableString.Invariant ($"({x:F2}, {y:F2}, {z:F2})");
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color (float r, float g, float b, float a = 1f) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
		public static Color white => new Color (1, 1, 1);
		public static Color Lerp (Color x, Color y, float t) => new Color (x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
	}
}

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		Action calls;
		public void AddListener (Action call) => calls += call;
		public void Invoke () => calls?.Invoke ();
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Component
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Button : Component
	{
		public Events.UnityEvent onClick = new Events.UnityEvent ();
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
	}

	public interface IDeselectHandler
	{
		void OnDeselect (BaseEventData eventData);
	}

	public class EventSystem : Component
	{
		public static EventSystem current => FindObjectOfType<EventSystem> ();
		// Set by the example: whether the pointer is over the UI.
		public bool pointerOverUI;
		GameObject selected;
		public bool IsPointerOverGameObject (int pointerId = -1) => pointerOverUI;
		public void SetSelectedGameObject (GameObject selected)
		{
			if (this.selected != selected)
				this.selected?.components.OfType<IDeselectHandler> ().ToList ().ForEach (h => h.OnDeselect (new BaseEventData ()));
			this.selected = selected;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex;
	}

	public static class SceneManager
	{
		public static int sceneCountInBuildSettings = 1;
		internal static Scene active;
		internal static int pending = -1;
		public static Scene GetActiveScene () => active;
		// The scene loads at the next frame.
		public static void LoadScene (int sceneBuildIndex)
		{
			if (sceneBuildIndex < 0 || sceneBuildIndex >= sceneCountInBuildSettings)
				Console.WriteLine ("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings");
			else
				pending = sceneBuildIndex;
		}
	}
}
