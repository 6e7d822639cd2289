// Stand-in for the immersive-mode plug-in (an Android device feature): there is no device, so it logs.
using UnityEngine;

public static class ImmersiveMode {
	public static void AddCurrentActivity () {
		Debug.Log ("ImmersiveMode: the activity goes immersive");
	}
}
