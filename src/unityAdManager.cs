using UnityEngine;

public class unityAdManager : MonoBehaviour {

	// Shows an interstitial, none once no-ads is bought.
	public void ShowAd(){
		if (PlayerPrefs.GetInt ("purchase_no_ads", 0) != 1) {
			AdNetwork.Show ("unity interstitial");
		}
	}
	// The player asks for this video, so no-ads does not stop it.
	public void ShowRewardedAd(){
		AdNetwork.Show ("unity rewarded video");
	}
	public bool CheckUnityRewardedVideo(){
		return AdNetwork.rewardedReady;
	}
}
