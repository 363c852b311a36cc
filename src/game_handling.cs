/*
 * Runs one level of the driving game. Start reads the saved level number and selected car from
 * PlayerPrefs, activates the matching level and car, and moves the car onto the object tagged
 * "position". Each frame, Update counts the mission time down through convertToHHMMSS and shows it
 * with the scores, and LateUpdate turns a time at or below zero into a failure. The static
 * time_run flag is the shared switch: pause, shop, settings and failure clear it to freeze the
 * countdown, while resume, close and checkpoint reloads set it again. Button handlers swap
 * canvases, freeze or free the car's Rigidbody, call the ad managers and pass purchases to
 * Purchaser.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;
using System.Net;
using System;

public class game_handling : MonoBehaviour {

	/// <summary>
	/// Indexed by the saved "CurrentItemInPlay" value, which defaults to 0, so the first car is
	/// used when nothing is saved.
	/// </summary>
	public GameObject[] Cars;
	/// <summary>
	/// Indexed like levels, by level number minus one, so both arrays need one entry per level. For
	/// example, level 1 reads index 0.
	/// </summary>
	public int[] levelScore;
	public GameObject[] levels;
	/// <summary>
	/// Static, so it keeps pointing at the active car. Start sets it, and the checkpoint reloads
	/// move it.
	/// </summary>
	public static GameObject player=null;
	public GameObject cube;
	public GameObject Compelete_cnvs,failed_cnvs,chkpoint_cnvs;
	public GameObject Pause_cnvas,puse_btn,wheel_coliders;
	public GameObject shop_canvs;
	public GameObject shopbutton;
	public GameObject setting_cnvs;
	public GameObject cros,steer,arrow;

	public Text Score;
	public Text failed_cnvs_totalscore;
	public Text timer;
	/// <summary>
	/// While false, convertToHHMMSS stops subtracting frame time and LateUpdate no longer calls
	/// failed.
	/// </summary>
	public static bool time_run;
	float sec;
	float interval = 240;
	/// <summary>
	/// Copied from levelScore in Start and redrawn every frame by Update.
	/// </summary>
	public static int thisLevelScore;
	public Text level_score;
	public Text total_score;

	public GameObject no_ads_btn;
	public GameObject unlock_all_car_pause_canvas;
	public GameObject unlock_all_cars_failed_canvas;
	public GameObject btns_pannel;

//all internet dependent button things
	public GameObject ResetButton;
	public GameObject SurviveVideoButton;

	void Start () {
		Score.text =  PlayerPrefs.GetInt ("Score").ToString();

		// The fetch behind this call is synchronous, so Start waits until it answers or hits its
		// 5000 ms limits.
		InternetButtonHandling();

		Time.timeScale = 1; 
		time_run = true;

		// CurrentLevel defaults to 1, so a first run activates levels[0].
		levels [PlayerPrefs.GetInt ("CurrentLevel", 1) - 1].SetActive (true);
		thisLevelScore = levelScore [PlayerPrefs.GetInt ("CurrentLevel", 1) - 1];
		Cars [PlayerPrefs.GetInt("CurrentItemInPlay")].SetActive (true);

		player = Cars [PlayerPrefs.GetInt("CurrentItemInPlay")];

		// The car must already be active before it is moved here. The scene needs an object tagged
		// "position", whose rotation is copied as well as its position.
		cube = GameObject.FindGameObjectWithTag ("position");
		player.transform.position = cube.transform.position;
		player.transform.rotation = cube.transform.rotation;
		// Replaces any inspector value with the scene object tagged "wheel", which the checkpoint
		// reloads toggle.
		wheel_coliders = GameObject.FindGameObjectWithTag ("wheel");
	}
		
	void Update () {
		level_score.text = thisLevelScore+"";
		// convertToHHMMSS also decrements the mission time, so the countdown advances only because
		// this line runs every frame.
		timer.text = convertToHHMMSS (level_setting.missiontime);
		total_score.text = PlayerPrefs.GetInt ("Score").ToString();


		if (PlayerPrefs.GetInt ("purchase_no_ads", 0) == 1) {
			no_ads_btn.GetComponent<Button> ().interactable = false;
		}
	}
	void LateUpdate(){

		// Runs after Update, so the "0" replaces the formatted text. It repeats on every frame
		// while the time stays at or below zero; failed() runs once, as it stops the countdown.
		if (level_setting.missiontime <= 0 ) {
			timer.text = "0";
			if (time_run) failed ();

			if (PlayerPrefs.GetInt ("purchaseallcars") == 1) {
				unlock_all_cars_failed_canvas.SetActive (false);
			}
			// Keeps the car's Rigidbody kinematic every frame after time runs out, so forces no
			// longer move it.
			GameObject.FindGameObjectWithTag ("Player").GetComponent<Rigidbody> ().isKinematic = true;
		}
	}
	/// <summary>
	/// Calls AdmobAds, puts the car back at the checkpoint's stored position and Euler rotation,
	/// restarts the countdown and adds 20 seconds. For example, a time of -0.01 becomes 19.99.
	/// </summary>
	public void btn_load_from_last_chkpoint(){
		GameObject.Find ("AdsManager").GetComponent <AdmobAds> ().onclick ();
		time_run = true;
		wheel_coliders.SetActive (false);
		player.transform.position = chk_point.tempPosition;
		player.transform.rotation = Quaternion.Euler(chk_point.tempRotation);
		chkpoint_cnvs.SetActive (false);
		wheel_coliders.SetActive (true);
		level_setting.missiontime += 20;
	}
	/// <summary>
	/// Performs the same restore as btn_load_from_last_chkpoint, but calls the rewarded ad of
	/// unityAdManager instead.
	/// </summary>
	public void load_from_last_chkpoint(){
		GameObject.Find ("AdsManager").GetComponent <unityAdManager> ().ShowRewardedAd ();
		time_run = true;
		wheel_coliders.SetActive (false);
		player.transform.position = chk_point.tempPosition;
		player.transform.rotation = Quaternion.Euler(chk_point.tempRotation);
		chkpoint_cnvs.SetActive (false);
		wheel_coliders.SetActive (true);
		level_setting.missiontime += 20;
	}
	/// <summary>
	/// Replaces the checkpoint offer with the failure canvas and stops the countdown.
	/// </summary>
	public void skip_video(){

		failed_cnvs_totalscore.text = PlayerPrefs.GetInt ("Score").ToString();
		chkpoint_cnvs.SetActive (false);
		failed_cnvs.SetActive (true);
		//check if no_ads purcahsed.
		if (PlayerPrefs.GetInt ("purchase_no_ads", 0) == 1) {
			unlock_all_cars_failed_canvas.SetActive (false);
		}
		time_run = false;
	}
	public void restart(){
		GameObject.Find ("AdsManager").GetComponent <unityAdManager> ().ShowAd ();
		SceneManager.LoadScene ("main_scene");
	}
	public void main_menu(){
		GameObject.Find ("AdsManager").GetComponent <unityAdManager> ().ShowAd ();
		SceneManager.LoadScene ("main_menu");
	}
	/// <summary>
	/// Reports the completed level before loading the LevelManager scene.
	/// </summary>
	public void next(){
		GameObject.Find ("AdsManager").GetComponent <unityAdManager> ().ShowAd ();
		LevelManager.LevelCompleted ();
		SceneManager.LoadScene ("LevelManager");
		Time.timeScale = 1; 
	}

	/// <summary>
	/// Reached from LateUpdate when the time ends. It shows the failure canvas, hides the in-game
	/// button panel and fills in the saved total score.
	/// </summary>
	public void failed(){
		failed_cnvs.SetActive (true);
		GameObject.Find ("AdsManager").GetComponent <AdmobAds> ().onclick ();

		//check if purchase no_ads
		if (PlayerPrefs.GetInt ("purchase_no_ads", 0) == 1) {
			unlock_all_cars_failed_canvas.SetActive (false);
		}
		btns_pannel.SetActive (false);
		failed_cnvs_totalscore.text = PlayerPrefs.GetInt ("Score").ToString();
		time_run = false;
	}
	/// <summary>
	/// Leaves Time.timeScale unchanged. Play is frozen only by clearing time_run and making the
	/// car's Rigidbody kinematic.
	/// </summary>
	public void pause(){
		time_run = false;
		puse_btn.SetActive (false);
		Pause_cnvas.SetActive (true);
		btns_pannel.SetActive (false);

		if (PlayerPrefs.GetInt ("purchaseallcars") == 1) {
			unlock_all_car_pause_canvas.SetActive (false);
		}

		GameObject.FindGameObjectWithTag ("Player").GetComponent<Rigidbody> ().isKinematic = true;

	}
	/// <summary>
	/// Reverses each step of pause and also calls AdmobAds.
	/// </summary>
	public void resume(){
		GameObject.Find ("AdsManager").GetComponent <AdmobAds> ().onclick ();
		Time.timeScale = 1;
		time_run = true;
		GameObject.FindGameObjectWithTag ("Player").GetComponent<Rigidbody> ().isKinematic = false;
		Pause_cnvas.SetActive (false);
		puse_btn.SetActive (true);
		btns_pannel.SetActive (true);
	}
	//-------shop functions------>
	public void get_coins(){
		
		// Freezes the countdown and the car while the shop is open. The shop button stays disabled
		// until cross runs.
		shop_canvs.SetActive (true);
		time_run = false;
		GameObject.FindGameObjectWithTag ("Player").GetComponent<Rigidbody> ().isKinematic = true;
		shopbutton.GetComponent<Button> ().interactable = false;
	}
	/// <summary>
	/// Reverses get_coins.
	/// </summary>
	public void cross(){
		shop_canvs.SetActive (false);
		time_run = true;
		GameObject.FindGameObjectWithTag ("Player").GetComponent<Rigidbody> ().isKinematic = false;
		Time.timeScale = 1; 
		shopbutton.GetComponent<Button> ().interactable = true;
	}

	public void seting_on(){
		// Only the countdown stops here. The car's Rigidbody is left unchanged.
		setting_cnvs.SetActive (true);
		cros.SetActive (true);
		steer.SetActive (true);
		arrow.SetActive (true);
		time_run = false;

	}
	public void setting_off(){
		Time.timeScale = 1; 
		setting_cnvs.SetActive (false);
		time_run = true;
		cros.SetActive (false);
		steer.SetActive (false);
		arrow.SetActive (false);
	}
	public void more_games(){
		Application.OpenURL ("https://play.google.com/store/apps/developer?id=Example+Studio");
	}
	public void rate_US(){
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.example.carstunts");
	}
	/// <summary>
	/// Passes the purchase to Purchaser, then closes the shop and unfreezes play as cross does, but
	/// leaves the shop button and time scale untouched.
	/// </summary>
	public void shop_get_10(){
		
		GameObject.Find("PurchaserGameObject").GetComponent<Purchaser>().BUY_10k_GOLD();
		shop_canvs.SetActive (false);
		GameObject.FindGameObjectWithTag ("Player").GetComponent<Rigidbody> ().isKinematic = false;
		time_run = true;

	}
	public void shop_get_50(){
		
		GameObject.Find("PurchaserGameObject").GetComponent<Purchaser>().BUY_50k_GOLD();
		shop_canvs.SetActive (false);
		GameObject.FindGameObjectWithTag ("Player").GetComponent<Rigidbody> ().isKinematic = false;
		time_run = true;
	}
	public void shop_get_100(){
		
		GameObject.Find("PurchaserGameObject").GetComponent<Purchaser>().BUY_100k_GOLD();
		shop_canvs.SetActive (false);
		GameObject.FindGameObjectWithTag ("Player").GetComponent<Rigidbody> ().isKinematic = false;
		time_run = true;
	}
	public void NOAds(){
		GameObject.Find("PurchaserGameObject").GetComponent<Purchaser>().BUY_NO_ADS();
		shop_canvs.SetActive (false);
		GameObject.FindGameObjectWithTag ("Player").GetComponent<Rigidbody> ().isKinematic = false;
		time_run = true;
	}
	/// <summary>
	/// Only starts the purchase. No canvas or play state changes here.
	/// </summary>
	public void UnlockCars(){
		GameObject.Find ("PurchaserGameObject").GetComponent<Purchaser> ().BUY_ALL_CARS ();
	}
	public void UnlockAlllevels(){
		GameObject.Find ("PurchaserGameObject").GetComponent<Purchaser> ().BUY_ALL_LEVELS ();
	}
	/// <summary>
	/// Subtracts the frame time from the mission time while time_run is true, then formats the
	/// seconds argument, which was read before that subtraction. The hours part appears only when
	/// it is nonzero. For example, 3725.4 gives 5.4 seconds, 2 minutes and 1 hour, so it returns
	/// "01:02:05", and 59.5 returns "00:59".
	/// </summary>
	public string convertToHHMMSS(float seconds)
	{
		if(time_run){
			level_setting.missiontime -= Time.deltaTime;
		}
	
		sec = Mathf.FloorToInt (level_setting.missiontime);

		float remainingSeconds = seconds % 60;
		float minutes = Mathf.Floor(seconds % 3600 / 60);
		float hours = Mathf.Floor(seconds / 3600);
		string hoursFormat = hours == 0 ?  string.Empty : doubleDigitFormat((uint)hours) + ":";
		string minutesFormat = minutes > 0 ? doubleDigitFormat((uint)minutes) : "00";
		string secondsFormat = remainingSeconds > 0 ? ":" + doubleDigitFormat((uint)remainingSeconds) : ":00";
		return hoursFormat + minutesFormat + secondsFormat;
	}

	/// <summary>
	/// Pads 0–9 to two digits, so 7 becomes "07" and 12 stays "12". Values above 99 are returned
	/// unpadded.
	/// </summary>
	private string doubleDigitFormat(uint value)
	{
		if (value > 9)
			return value.ToString();

		return "0" + value.ToString();
	}

	/// <summary>
	/// Blocks for at most 5000 ms per timeout. It returns text only for status codes 200–298. Any
	/// exception returns an empty string, including the WebException that GetResponse throws for
	/// error statuses.
	/// </summary>
	public string GetHtmlFromUri(string resource)
	{
		string html = string.Empty;
		HttpWebRequest req = (HttpWebRequest)WebRequest.Create(resource);
		req.Timeout = req.ReadWriteTimeout = 5000;
		try {
			using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
			{
				if ((int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200)
				{
					using (StreamReader reader = new StreamReader(resp.GetResponseStream()))
					{
						//We will read data via the response stream
						char[] cs = new char[80];
						// A single Read fills at most 80 characters, and the string is then built
						// from the whole array.
						reader.Read(cs, 0, cs.Length);
						foreach(char ch in cs)
						{
							html +=ch;
						}
					}
				}
			}
		} catch {
			return string.Empty;
		}
		return html;
	}

	/// <summary>
	/// Treats an empty fetch as no connection and a reply without the marker text as a redirect,
	/// and disables both buttons in either case. Only a reply containing the marker enables the
	/// reset button, and the survive button is enabled only when a rewarded video is ready.
	/// Otherwise that button keeps its current state.
	/// </summary>
	public void InternetButtonHandling(){

		string html = GetHtmlFromUri("http://google.com");
		if (html == string.Empty)
		{
			ResetButton.GetComponent<Button> ().interactable = false;
			SurviveVideoButton.GetComponent<Button> ().interactable = false;
			//no internet
			SurviveVideoButton.GetComponent<Animator> ().enabled = false;
		}
		else if (!html.Contains("schema.org/WebPage"))
		{
			ResetButton.GetComponent<Button> ().interactable = false;
			SurviveVideoButton.GetComponent<Button> ().interactable = false;
			//redirecting
			SurviveVideoButton.GetComponent<Animator> ().enabled = false;
		}
		else
		{
			//has internet
			ResetButton.GetComponent<Button> ().interactable = true;
			if (GameObject.Find ("AdsManager").GetComponent <unityAdManager> ().CheckUnityRewardedVideo ())
			{
				SurviveVideoButton.GetComponent<Button> ().interactable = true;
				SurviveVideoButton.GetComponent<Animator> ().enabled = true;
			}
		}
	}
}
