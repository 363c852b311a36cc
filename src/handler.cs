/*
 * Drives the main menu. Update refreshes the saved total score, hides the loading background and
 * bar once the bar's Image fill reaches exactly 1, and disables the no-ads button after that
 * purchase. Button handlers open and close the shop, rate and quit dialogs, toggle global audio,
 * start an Android share intent, open store pages and pass purchases to Purchaser.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class handler : MonoBehaviour {

	public GameObject VolumeOn;
	public GameObject VolumeOff;
	public GameObject bar;
	public GameObject rateus_cnvs;
	public GameObject quit_cnvs;
	public GameObject shop_canvs;
	public Text total_scor;
	public GameObject BG;
	public GameObject CP_Pannel;
	public GameObject no_ads_btn;

	public bool vloume = true;
	public bool loading = true;
	void Start () {
		// Time.timeScale is global, so this clears any scale left over from a previous scene.
		Time.timeScale = 1; 
		// Starting the fill at 0 keeps the check in Update from hiding the loading screen until
		// the fill reaches 1.
		bar.GetComponent<Image> ().fillAmount = 0; // set it =0 to reer it as empty
		loading = true;
	}
		
	void Update () {
		total_scor.text = PlayerPrefs.GetInt ("Score").ToString ();
		// Compares for exactly 1.0. loading makes the hide run only once.
		if (loading && bar.GetComponent<Image> ().fillAmount == 1.0f) { //if bar is full
			loading = false;
			BG.SetActive (false);
			bar.SetActive (false);
		}
		if (PlayerPrefs.GetInt ("purchase_no_ads", 0) == 1) {
			no_ads_btn.GetComponent<Button> ().interactable = false;
		}
	}

	public void rateus(){
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.example.carstunts");
	}

	public void play(){
		
		SceneManager.LoadScene ("inaap");
	
	}
	public void shop_open(){
		shop_canvs.SetActive (true);
	}
	public void shop_close(){
		shop_canvs.SetActive (false);
	}
	public void NO(){
		rateus_cnvs.SetActive (false);
		quit_cnvs.SetActive (true);
	}

	/// <summary>
	/// Starts the exit flow. Answering NO on the rating dialog swaps it for the quit confirmation,
	/// where quit_yes exits and quit_no only closes the dialog.
	/// </summary>
	public void quit(){
		rateus_cnvs.SetActive (true);
	}
	public void quit_no(){
		quit_cnvs.SetActive (false);
	}
	public void quit_yes(){
		Application.Quit ();
	}
	public void CP_Pannel_hide(){
		GameObject.Find ("AdsManager").GetComponent <AdmobAds> ().onclick ();
		CP_Pannel.SetActive (false);
	}
	public  void moreapps(){
		Application.OpenURL ("https://play.google.com/store/apps/developer?id=Example+Studio");
	}
	/// <summary>
	/// vloume starts true, so the first press mutes all audio through AudioListener.volume. Each
	/// later press flips both the icons and the volume.
	/// </summary>
	public void VolumeHandler(){
		if (vloume) {
			VolumeOff.SetActive (true);
			VolumeOn.SetActive (false);
			AudioListener.volume = 0;
		} else {
			VolumeOn.SetActive (true);
			VolumeOff.SetActive (false);
			AudioListener.volume = 1;
		}
		vloume = !vloume;
	}
	/// <summary>
	/// Builds an ACTION_SEND text/plain intent with a subject and a message, then starts it from
	/// Unity's current activity. AndroidJavaClass calls only work in an Android player.
	/// </summary>
	public void share(){
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		intentObject.Call<AndroidJavaObject>("setType", "text/plain");
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "Checkout This Impossible Car Stunts Game!!!");
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "Time to Action!! https://play.google.com/store/apps/details?id=com.example.carstunts");
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("startActivity", intentObject);
	}
	/// <summary>
	/// Each shop purchase closes the shop right after passing the request to Purchaser.
	/// </summary>
	public void shop_get_10(){
		GameObject.Find("PurchaserGameObject").GetComponent<Purchaser>().BUY_10k_GOLD();
		shop_canvs.SetActive (false);
	}
	public void shop_get_50	(){
		GameObject.Find("PurchaserGameObject").GetComponent<Purchaser>().BUY_50k_GOLD();
		shop_canvs.SetActive (false);
	}
	public void shop_get_100(){
		GameObject.Find("PurchaserGameObject").GetComponent<Purchaser>().BUY_100k_GOLD();
		shop_canvs.SetActive (false);
	}
	public void NOAds(){
		GameObject.Find("PurchaserGameObject").GetComponent<Purchaser>().BUY_NO_ADS();
		shop_canvs.SetActive (false);
	}
}
