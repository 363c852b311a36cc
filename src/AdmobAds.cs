using UnityEngine;

public class AdmobAds : MonoBehaviour {

	// Shows an interstitial, none once no-ads is bought.
	public void onclick(){
		if (PlayerPrefs.GetInt ("purchase_no_ads", 0) != 1) {
			AdNetwork.Show ("admob interstitial");
		}
	}
}
