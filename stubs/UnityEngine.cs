// Stand-in for the Unity engine, which can't run here and no registry serves: only the members that
// src/ calls, plus Engine, the frame and the scene loading that Unity itself runs. There is no
// browser, store, window or device: what the code asks of them goes into Engine.asked.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static class Engine {
		public static List<GameObject> objects = new List<GameObject> ();
		public static List<string> asked = new List<string> ();
		public static string scene, next;
		// Builds the objects of a scene by its name: the scenes' part, done by example/.
		public static Action<string> build;

		public static void Ask (string what){
			asked.Add (what);
		}

		// One frame of step seconds: a scene load asked for before it takes effect first, then Start
		// for each active script not started yet, Update and LateUpdate.
		public static void Frame (float step){
			if (next != null) {
				scene = next;
				next = null;
				objects.Clear ();
				build (scene);
			}
			Time.deltaTime = step * Time.timeScale;
			MonoBehaviour b;
			while ((b = Scripts ().FirstOrDefault (m => !m.started)) != null) {
				b.started = true;
				Call (b, "Start");
			}
			foreach (var m in Scripts ().Where (m => m.started)) Call (m, "Update");
			foreach (var m in Scripts ().Where (m => m.started)) Call (m, "LateUpdate");
		}

		static List<MonoBehaviour> Scripts (){
			return objects.Where (o => o.activeInHierarchy).SelectMany (o => o.components.OfType<MonoBehaviour> ()).Where (m => m.enabled).ToList ();
		}

		// Calls a script's message (Start, Update, OnTriggerEnter...) as Unity does, private or not.
		public static void Call (MonoBehaviour m, string message, params object[] args){
			m.GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (m, args);
		}
	}

	public class GameObject {
		public string name, tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public Transform transform;
		public List<Component> components = new List<Component> ();

		public GameObject (string name){
			this.name = name;
			Engine.objects.Add (this);
			transform = AddComponent<Transform> ();
		}
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive (bool value){
			activeSelf = value;
		}
		public T GetComponent<T> (){
			return components.OfType<T> ().FirstOrDefault ();
		}
		public T AddComponent<T> () where T : Component, new (){
			var c = new T { gameObject = this };
			components.Add (c);
			return c;
		}
		public static GameObject Find (string name){
			return Engine.objects.FirstOrDefault (o => o.activeInHierarchy && o.name == name);
		}
		public static GameObject FindGameObjectWithTag (string tag){
			return Engine.objects.FirstOrDefault (o => o.activeInHierarchy && o.tag == tag);
		}
	}

	public class Component {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public T GetComponent<T> (){
			return gameObject.GetComponent<T> ();
		}
	}
	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation;
		public Transform parent;
	}
	public class Behaviour : Component {
		public bool enabled = true;
	}
	public class MonoBehaviour : Behaviour {
		internal bool started;
	}
	public class Animator : Behaviour { }
	public class Collider : Component { }
	public class Rigidbody : Component {
		public bool isKinematic;
	}

	public record struct Vector3 (float x, float y, float z);
	// Holds the Euler angles that it was made from; nothing here turns it.
	public record struct Quaternion (Vector3 eulerAngles) {
		public static Quaternion Euler (Vector3 euler) => new Quaternion (euler);
	}

	public static class Time {
		public static float timeScale = 1, deltaTime;
	}
	public static class Mathf {
		public static float Floor (float f) => MathF.Floor (f);
		public static int FloorToInt (float f) => (int)MathF.Floor (f);
	}
	public static class AudioListener {
		public static float volume = 1;
	}
	// Kept in memory only.
	public static class PlayerPrefs {
		static Dictionary<string, int> ints = new Dictionary<string, int> ();
		public static int GetInt (string key, int defaultValue = 0) => ints.TryGetValue (key, out int v) ? v : defaultValue;
		public static void SetInt (string key, int value){
			ints [key] = value;
		}
		public static void DeleteAll (){
			ints.Clear ();
		}
	}
	public static class Application {
		public static void OpenURL (string url){
			Engine.Ask ("Application.OpenURL " + url);
		}
		public static void Quit (){
			Engine.Ask ("Application.Quit");
		}
	}

	// The Android device behind JNI: each call is asked with its arguments; a static field reads as
	// its own name.
	public class AndroidJavaObject {
		string name;
		public AndroidJavaObject (string className){
			name = className;
		}
		public T GetStatic<T> (string field){
			return (T)(typeof (T) == typeof (string) ? (object)(name + "." + field) : new AndroidJavaObject (name + "." + field));
		}
		public void Call (string method, params object[] args){
			Engine.Ask ("android: " + name + "." + method + "(" + string.Join (", ", args) + ")");
		}
		public T Call<T> (string method, params object[] args){
			Call (method, args);
			return (T)(object)this;
		}
		public override string ToString () => name;
	}
	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass (string className) : base (className) { }
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		// Takes effect at the start of the next frame.
		public static void LoadScene (string sceneName){
			Engine.Ask ("SceneManager.LoadScene " + sceneName);
			Engine.next = sceneName;
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text = "";
	}
	public class Image : Component {
		public float fillAmount = 1;
	}
	public class Button : Component {
		public bool interactable = true;
	}
}
