// The start: does the engine's and the scenes' part. It builds the scene named by its argument
// (main_menu or main_scene), reads one command a line (see README.md) and prints what the scene
// shows after each.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes {

	// The length of a frame in seconds.
	public const float step = 0.125f;
	// The scene's script, whose public methods are its buttons.
	public static MonoBehaviour script;

	static void Main (string[] args){
		Load (args.Length > 0 ? args [0] : "main_menu");
		Console.WriteLine (Show ());
		for (string line; (line = Console.ReadLine ()) != null;) {
			Do (line);
			Console.WriteLine (Show ());
		}
	}

	public static void Load (string scene){
		Engine.build = Build;
		SceneManager.LoadScene (scene);
		Engine.Frame (0);
	}

	// A scene whose script is not part of this project (inaap, LevelManager) stays empty.
	static void Build (string scene){
		script = null;
		if (scene == "main_menu") {
			var h = Wire<handler> ("VolumeOff rateus_cnvs quit_cnvs shop_canvs");
			h.bar.AddComponent<Image> ();
			h.bar.AddComponent<bar_fill> ();
			h.no_ads_btn.AddComponent<Button> ();
		} else if (scene == "main_scene") {
			var g = Wire<game_handling> ("cube Compelete_cnvs failed_cnvs chkpoint_cnvs Pause_cnvas shop_canvs setting_cnvs cros steer arrow");
			g.levels = new [] { Level ("level1", 75, 100), Level ("level2", 3725, 200) };
			g.levelScore = new [] { 100, 200 };
			g.Cars = new [] { Car ("car1"), Car ("car2") };
			g.wheel_coliders.tag = "wheel";
			g.shopbutton.AddComponent<Button> ();
			g.no_ads_btn.AddComponent<Button> ();
			g.ResetButton.AddComponent<Button> ();
			g.SurviveVideoButton.AddComponent<Button> ().interactable = false;
			g.SurviveVideoButton.AddComponent<Animator> ().enabled = false;
			g.ResetButton.transform.parent = g.SurviveVideoButton.transform.parent = g.chkpoint_cnvs.transform;
			g.unlock_all_cars_failed_canvas.transform.parent = g.failed_cnvs_totalscore.transform.parent = g.failed_cnvs.transform;
			g.unlock_all_car_pause_canvas.transform.parent = g.Pause_cnvas.transform;
			for (int i = 1; i <= 2; i++) {
				var c = new GameObject ("checkpoint" + i);
				c.AddComponent<chk_point> ();
				c.transform.position = new Vector3 (100 + 40 * i, 5, 0);
				c.transform.rotation = Quaternion.Euler (new Vector3 (0, 90 * i, 0));
			}
		}
	}

	// The script on its own object, each of its GameObject and Text fields wired to an object named
	// after the field, hidden where named; the ads and the purchaser beside it.
	static T Wire<T> (string hidden) where T : MonoBehaviour, new (){
		var s = new GameObject (typeof (T).Name).AddComponent<T> ();
		foreach (var f in typeof (T).GetFields (BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
			if (f.FieldType == typeof (GameObject)) {
				var o = new GameObject (f.Name);
				o.SetActive (!hidden.Split (' ').Contains (f.Name));
				f.SetValue (s, o);
			} else if (f.FieldType == typeof (Text)) {
				f.SetValue (s, new GameObject (f.Name).AddComponent<Text> ());
			}
		}
		var ads = new GameObject ("AdsManager");
		ads.AddComponent<AdmobAds> ();
		ads.AddComponent<unityAdManager> ();
		new GameObject ("PurchaserGameObject").AddComponent<Purchaser> ();
		script = s;
		return s;
	}

	// A level, tagged as its own start marker.
	static GameObject Level (string name, float time, float x){
		var l = new GameObject (name) { tag = "position" };
		l.AddComponent<level_setting> ().time = time;
		l.transform.position = new Vector3 (x, 0, 0);
		l.SetActive (false);
		return l;
	}

	static GameObject Car (string name){
		var c = new GameObject (name) { tag = "Player" };
		c.AddComponent<Rigidbody> ();
		c.AddComponent<Collider> ();
		c.SetActive (false);
		return c;
	}

	// Runs one command, then a frame of no length, so that what it did shows.
	public static void Do (string line){
		var w = line.Split (' ', 2);
		switch (w [0]) {
		case "wait":
			for (int i = (int)(float.Parse (w [1]) / step); i > 0; i--) Engine.Frame (step);
			break;
		case "enter":
			var car = GameObject.FindGameObjectWithTag ("Player").GetComponent<Collider> ();
			foreach (var m in GameObject.Find (w [1]).components.OfType<MonoBehaviour> ()) Engine.Call (m, "OnTriggerEnter", car);
			break;
		case "show":
			Engine.objects.First (o => o.name == w [1]).SetActive (true);
			break;
		case "load":
			SceneManager.LoadScene (w [1]);
			break;
		default:
			var button = script?.GetType ().GetMethod (w [0], Type.EmptyTypes);
			if (button == null) Console.WriteLine ("no such command: " + line);
			else button.Invoke (script, null);
			break;
		}
		Engine.Frame (0);
	}

	public static string Show (){
		var shown = Engine.objects.Where (o => o.activeInHierarchy).ToList ();
		var s = "scene " + Engine.scene + "\nshows: " + string.Join (" ", shown.Select (o => o.name));
		foreach (var o in shown) {
			if (o.GetComponent<Text> () != null) s += "\n" + o.name + ": " + o.GetComponent<Text> ().text;
			if (o.GetComponent<Button> ()?.interactable == false) s += "\ngreyed: " + o.name;
			if (o.tag == "Player") s += "\n" + o.name + " at " + o.transform.position + (o.GetComponent<Rigidbody> ().isKinematic ? ", frozen" : "");
		}
		foreach (var a in Engine.asked.GroupBy (a => a)) s += "\nasked: " + a.Key + (a.Count () > 1 ? " (" + a.Count () + " times)" : "");
		Engine.asked.Clear ();
		return s + "\n";
	}
}

// The loading bar's animation in main_menu: fills the bar in two seconds.
public class bar_fill : MonoBehaviour {
	void Update (){
		var bar = GetComponent<Image> ();
		bar.fillAmount = Math.Min (1, bar.fillAmount + Time.deltaTime / 2);
	}
}
