// Stand-in for the UniRate plug-in: it opens the app's rating page on its market through
// Application.OpenURL when the network is reachable. The host sets the app's id, as the inspector would.
using UnityEngine;

public class UniRate {
	public static readonly UniRate Instance = new UniRate ();
	public UniRateMarketType marketType = UniRateMarketType.GooglePlay;
	public string appBundleID;

	public void RateIfNetworkAvailable () {
		if (Application.internetReachability == NetworkReachability.NotReachable)
			return;
		Application.OpenURL (marketType == UniRateMarketType.GooglePlay ? "market://details?id=" + appBundleID : "amzn://apps/android?p=" + appBundleID);
	}
}
