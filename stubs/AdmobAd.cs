// Stand-in for the AdMob plug-in (an ad service, not rebuilt): no ad is fetched or drawn; a loaded
// interstitial is shown as a printed line.
using UnityEngine;

public class AdmobAd {
	static readonly AdmobAd instance = new AdmobAd ();
	bool ready;

	public static AdmobAd Instance () => instance;

	public void LoadInterstitialAd (bool isHidden) {
		ready = true;
		Debug.Log ("AdmobAd: interstitial loaded");
	}

	public void ShowInterstitialAd () {
		if (!ready)
			return;
		ready = false;
		Debug.Log ("AdmobAd: interstitial shown");
	}
}
