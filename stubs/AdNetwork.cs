// Stand-in for the ad networks (AdMob, Unity Ads), which are not rebuilt here: it asks each ad it is
// told to show, and has a rewarded video ready only where a test's own call says so.
using UnityEngine;

public static class AdNetwork {
	public static bool rewardedReady;

	public static void Show (string ad){
		Engine.Ask ("ad: " + ad);
	}
}
