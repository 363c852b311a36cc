/*
 * Turns a store purchase into a saved reward. Each method asks Store.Buy for its own product and,
 * on a paid answer, either adds gold to the Score preference or sets a flag preference to 1.
 */
using UnityEngine;

/// <summary>
/// Each product is granted only when the store answers paid.
/// </summary>
public class Purchaser : MonoBehaviour {

	public void BUY_10k_GOLD(){
		if (Store.Buy ("gold_10k")) {
			PlayerPrefs.SetInt ("Score", PlayerPrefs.GetInt ("Score") + 10000);
		}
	}
	public void BUY_50k_GOLD(){
		if (Store.Buy ("gold_50k")) {
			PlayerPrefs.SetInt ("Score", PlayerPrefs.GetInt ("Score") + 50000);
		}
	}
	public void BUY_100k_GOLD(){
		if (Store.Buy ("gold_100k")) {
			PlayerPrefs.SetInt ("Score", PlayerPrefs.GetInt ("Score") + 100000);
		}
	}
	/// <summary>
	/// AdmobAds.onclick and unityAdManager.ShowAd both skip their interstitial once this flag is 1.
	/// </summary>
	public void BUY_NO_ADS(){
		if (Store.Buy ("no_ads")) {
			PlayerPrefs.SetInt ("purchase_no_ads", 1);
		}
	}
	public void BUY_ALL_CARS(){
		if (Store.Buy ("all_cars")) {
			PlayerPrefs.SetInt ("purchaseallcars", 1);
		}
	}
	public void BUY_ALL_LEVELS(){
		if (Store.Buy ("all_levels")) {
			PlayerPrefs.SetInt ("purchasealllevels", 1);
		}
	}
}
