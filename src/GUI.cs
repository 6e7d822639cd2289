/*
 * Keeps the menu UI in line with inspector settings. It shows either the tap-to-play object or the
 * play button, and shows the mute and purchase buttons that fit the isAndoid flag. It also pushes
 * one font and three colours onto every Text found under the tags text, text2 and text3. Start
 * sets the button visibility once, and Update repeats that plus the font and colour passes every
 * frame, so an inspector change shows at once. With ExecuteInEditMode this also runs in the
 * editor.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode()]

public class GUI : MonoBehaviour {


	private Canvas canvas;

	void Start () {
		// Each change method overwrites this array with a fresh tag search before reading it, so
		// this first result is never read.
		allTexts = GameObject.FindGameObjectsWithTag ("text");
		if (useTapToPlay) {
			tapToPlay.SetActive (true);
			playButton.SetActive (false);
		} else {
			tapToPlay.SetActive (false);
			playButton.SetActive (true);
		}

		// With isAndoid set, the purchase button is hidden; otherwise both the iOS mute button and
		// the purchase button are shown.
		if (isAndoid) {
			muteButtonIOS.SetActive (false);
			muteButtonAndroid.SetActive (true);
			IAPButton.SetActive (false);
		} else {
			muteButtonIOS.SetActive (true);
			muteButtonAndroid.SetActive (false);
			IAPButton.SetActive (true);
		}
	}

	void Update () {
		if (useTapToPlay) {
			tapToPlay.SetActive (true);
			playButton.SetActive (false);
		} else {
			tapToPlay.SetActive (false);
			playButton.SetActive (true);
		}

		if (isAndoid) {
			muteButtonIOS.SetActive (false);
			muteButtonAndroid.SetActive (true);
			IAPButton.SetActive (false);
		} else {
			muteButtonIOS.SetActive (true);
			muteButtonAndroid.SetActive (false);
			IAPButton.SetActive (true);
		}

		changeFont ();
		changeTextColor ();
		changeTextColor2 ();
		changeTextColor3 ();
	}



	[System.Serializable]
	public class TextOptions{
		public Font primaryFont;
		public Color textColor = new Color(255,255,255,255);
		public Color textColor2 = new Color(255,255,255,255);
		public Color textColor3 = new Color(255,255,255,255);
	}

	[Header("")]
	public TextOptions textOptions;

	[Header("Start game options")]
	public bool useTapToPlay = true;
	public GameObject tapToPlay;
	public GameObject playButton;

	public GameObject muteButtonIOS;
	public GameObject muteButtonAndroid;
	public GameObject IAPButton;

	public bool isAndoid = true;

	private GameObject[] allTexts;


	/// <summary>
	/// Reuses allTexts for three tag searches in turn, so every object tagged text, text2 or text3
	/// must carry a Text component or the assignment throws.
	/// </summary>
	public void changeFont(){

		allTexts = GameObject.FindGameObjectsWithTag ("text");
		for (int j = 0; j < allTexts.Length; j++) {
			allTexts[j].GetComponent<Text>().font = textOptions.primaryFont;
		}

		allTexts = GameObject.FindGameObjectsWithTag ("text2");
		for (int k = 0; k < allTexts.Length; k++) {
			allTexts[k].GetComponent<Text>().font = textOptions.primaryFont;
		}

		allTexts = GameObject.FindGameObjectsWithTag ("text3");
		for (int l = 0; l < allTexts.Length; l++) {
			allTexts[l].GetComponent<Text>().font = textOptions.primaryFont;
		}
	}

	/// <summary>
	/// Each colour method handles one tag: text gets textColor, text2 gets textColor2 and text3
	/// gets textColor3, while all three share primaryFont.
	/// </summary>
	public void changeTextColor(){

		allTexts = GameObject.FindGameObjectsWithTag ("text");
		for (int j = 0; j < allTexts.Length; j++) {
			allTexts[j].GetComponent<Text>().color = textOptions.textColor;
		}
	}
	public void changeTextColor2(){

		allTexts = GameObject.FindGameObjectsWithTag ("text2");
		for (int j = 0; j < allTexts.Length; j++) {
			allTexts[j].GetComponent<Text>().color = textOptions.textColor2;
		}
	}
	public void changeTextColor3(){

		allTexts = GameObject.FindGameObjectsWithTag ("text3");
		for (int j = 0; j < allTexts.Length; j++) {
			allTexts[j].GetComponent<Text>().color = textOptions.textColor3;
		}
	}
}
