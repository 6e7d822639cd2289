/*
 * Each frame moves the main camera by a third of the horizontal and vertical input axes, if a main
 * camera exists.
 */
using UnityEngine;

public class MoveCam : MonoBehaviour {

	void Update () {
		float moveX = Input.GetAxis ("Horizontal");
		float moveY = Input.GetAxis ("Vertical");

		if (Camera.main != null) {
			Camera.main.gameObject.transform.Translate (new Vector3 (moveX / 3, moveY / 3, 0));
		}
	}
}
