/*
 * Registers the current activity with ImmersiveMode when this object wakes.
 */
using UnityEngine;

public class ImmersiveModeInitializer : MonoBehaviour {

	void Awake () {
		ImmersiveMode.AddCurrentActivity();
	}

}
