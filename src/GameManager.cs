/*
 * Runs a round. prepareStart builds a ladder of 2 × stage segments with clouds and enemies and
 * puts the player above the top. startGame lifts the camera and then turns play on, and Update
 * turns a tap or the up key into the jump and later taps or arrow keys into sideways steering
 * while the player falls. plantschbecken stops the player and moves to the next stage after a
 * delay, while die ends the run through endGame, which reports the points to MenuManager. The
 * restart flag decides whether the menu characters or the ladder are shown.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;
using System;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {


	public bool play;

	private MenuManager menuManager;

	public GameObject Player;
	private Rigidbody playerRigidbody;
	public GameObject laderPart;
	public GameObject laderTop;

	public int stage = 1;
	public int curHeight;

	private GameObject planke;

	private bool lerpCamUp;
	private float timer;

	private bool isFalling;
	private int direction;

	/// <summary>
	/// True while the menu is up; prepareStart and startGame read it to swap between the menu
	/// characters and the ladder.
	/// </summary>
	private bool restart = true;

	private ArrayList laderParts;

	public GameObject[] enemys;
	private ArrayList enemyList;

	public Text txtPoints;
	private int points;
	public GameObject[] clouds;
	private ArrayList cloudsList;

	private bool fallAnimation;

	public GameObject[] menuChars;

	void Start(){
		laderParts = new ArrayList ();
		enemyList	= new ArrayList ();
		cloudsList = new ArrayList ();
		menuManager = GameObject.Find ("MenuManager").GetComponent<MenuManager> ();
		playerRigidbody = Player.GetComponent<Rigidbody> ();
		prepareStart ();
	}


	void Update () {

		if (play) {
			// The first tap is the jump: an upward impulse, and the plank at the top is pushed 2
			// units along z. isFalling then stays true until prepareStart, so later taps only
			// steer.
			if (Input.GetMouseButtonDown (0) &! isFalling) {
				playerRigidbody.AddForce (new Vector3 (0, 7, 0), ForceMode.Impulse);
				Player.GetComponent<playerController> ().jump ();
				planke.transform.Translate (new Vector3 (0, 0, 2));
				isFalling = true;
			} else if (Input.GetMouseButtonDown (0) && isFalling) {
				// The screen half of the tap picks the steering direction; a tap exactly on the
				// centre line leaves it unchanged.
				if (Input.mousePosition.x > Screen.width / 2) {
					direction = 1;
				} else if (Input.mousePosition.x < Screen.width / 2) {
					direction = -1;
				}
			}

			if (playerRigidbody.velocity.y < 0 && isFalling && !fallAnimation) {
				Player.GetComponent<playerController> ().fall ();
				fallAnimation = true;
			}

			if (Input.GetKeyDown ("up") &! isFalling) {
				playerRigidbody.AddForce (new Vector3 (0, 7, 0), ForceMode.Impulse);
				Player.GetComponent<playerController> ().jump ();
				planke.transform.Translate (new Vector3 (0, 0, 2));
				isFalling = true;
			}

			if (Input.GetKey ("right") && isFalling) {
				direction = 1;
			}

			if (Input.GetKey ("left") && isFalling) {
				direction = -1;
			}

			// Steering is a fixed 0.15 units per frame in the chosen direction and continues until
			// a wall sets direction back to 0.
			if (direction != 0) {
				Player.transform.Translate (new Vector3 (0.15f * direction, 0, 0));
			}


			// Clamps x to the ±4.5 band that enemies and clouds are spawned in, and stops steering
			// at the wall.
			if (Player.transform.position.x >= 4.5f) {
				Vector3 pos = Player.transform.position;
				pos.x = 4.5f;
				Player.transform.position = pos;
				direction = 0;
			} else if (Player.transform.position.x <= -4.5f) {
				Vector3 pos = Player.transform.position;
				pos.x = -4.5f;
				Player.transform.position = pos;
				direction = 0;
			}

			// Turning gravity off below −12 stops further acceleration, so the fall speed levels
			// off near that value; nextStage and prepareStart switch it back on.
			if (playerRigidbody.velocity.y < -12) {
				playerRigidbody.useGravity = false;
			}
		}

		if (lerpCamUp) {
			// Doubling deltaTime makes the camera move last half a second, easing from y 0 to 4
			// below the player; play is set only when it ends, so input is ignored until then.
			timer += Time.deltaTime*2;
			Vector3 pos = Camera.main.transform.position;
			float height = Mathf.Lerp (0, Player.transform.position.y - 4, timer);
			pos.y = height;
			Camera.main.transform.position = pos;

			if (timer >= 1) {
				timer = 0;
				lerpCamUp = false;

				play = true;
			}
		}


	}

	void FixedUpdate () {
	}

	public void plantschbecken(){
		playerRigidbody.velocity = Vector3.zero;
		play = false;

		Player.GetComponent<playerController> ().success ();

		// Invoke finds nextStage by its name, so renaming that method stops the stage change
		// without a compile error.
		Invoke ("nextStage", 1.5f);
	}

	public void nextStage(){
		Player.SetActive (false);
		playerRigidbody.useGravity = true;
		// Points are the drop of the stage just finished: finishing stage 2 gives 60, the same
		// value prepareStart showed for it.
		points = stage * 30;
		stage++;
		prepareStart ();
		startGame ();
	}

	public void prepareStart(){
		Camera.main.transform.position = new Vector3 (0, 1, -10);

		int currentSide = 0;
		int lastSide = -100;

		for (int k = 0; k < laderParts.Count; k++) {
			Destroy ((GameObject)laderParts [k]);
		}
		laderParts.Clear ();

		for (int k = 0; k < enemyList.Count; k++) {
			Destroy ((GameObject)enemyList [k]);
		}
		enemyList.Clear ();

		for (int k = 0; k < cloudsList.Count; k++) {
			Destroy ((GameObject)cloudsList [k]);
		}
		cloudsList.Clear ();

		curHeight = 0;
		GameObject currentLadder = null;

		// Each segment is 10 units tall. For stage 1, parts go at heights 0 and 10, the top at 20
		// and the player at 26.
		for (int i = 0; i < 2 * stage; i++) {
			currentLadder = Instantiate (laderPart, new Vector3 (0, curHeight, 1), Quaternion.identity) as GameObject;
			for (int cl = 0; cl < 4; cl++) {
				float dif = UnityEngine.Random.Range (-4.0f, 5.0f);
				GameObject cg = Instantiate (clouds [UnityEngine.Random.Range(0, clouds.Length)], new Vector3 (UnityEngine.Random.Range (-4.5f, 4.5f), curHeight + dif, 5), Quaternion.identity) as GameObject;
				cloudsList.Add (cg);
			}

			laderParts.Add (currentLadder);
			int enemyCount = UnityEngine.Random.Range (1, 3);
			enemyCount = 2;
			// The lowest segment gets no enemies; each higher one gets two, at whole vertical
			// offsets from −4 to 4. The second offset must differ from the first by at least 2, so
			// the two never sit on neighbouring rows.
			if (curHeight >= 10) {
				for (int j = 0; j < enemyCount; j++) {
					currentSide = UnityEngine.Random.Range (-4, 5);
					if (lastSide != -100) {
						while (currentSide == lastSide || Mathf.Abs (lastSide - currentSide) == 1) {
							currentSide = UnityEngine.Random.Range (-4, 5);
						}
					}
					GameObject enemy = Instantiate (enemys [UnityEngine.Random.Range(0,enemys.Length)], new Vector3 (UnityEngine.Random.Range (-4.5f, 4.5f), curHeight + currentSide, 0), Quaternion.identity) as GameObject;
					// Only the first enemy of a segment gets beSeitlich; lastSide goes back to the
					// −100 marker after each segment.
					if (lastSide == -100) {
						enemy.SendMessage ("beSeitlich");
					}
					lastSide = currentSide;
					enemyList.Add (enemy);
				}
			}
			lastSide = -100;
			curHeight += 10;
		}

		// Shows stage × 30 as metres, for example 60m for stage 2.
		txtPoints.text = "" + stage * 30 + "m";
		currentLadder = Instantiate (laderTop, new Vector3 (0, curHeight, 1), Quaternion.identity) as GameObject;

		for (int cl = 0; cl < 6; cl++) {
			float dif = UnityEngine.Random.Range (-4.0f, 10.0f);
			GameObject cg = Instantiate (clouds [UnityEngine.Random.Range(0, clouds.Length)], new Vector3 (UnityEngine.Random.Range (-4.5f, 4.5f), curHeight + dif, 10), Quaternion.identity) as GameObject;
			cloudsList.Add (cg);
		}


		// On the menu the ladder segments are hidden and the menu characters shown; the top part
		// is added only afterwards, so it stays visible.
		if (restart) {
			for (int mc = 0; mc < menuChars.Length; mc++) {
				menuChars [mc].SetActive (true);
			}

			for (int i = 0; i < laderParts.Count; i++) {
				((GameObject)laderParts [i]).SetActive (false);
			}
		}


		laderParts.Add (currentLadder);
		// The top prefab must have a child named planke, since the first jump moves it.
		planke = currentLadder.transform.FindChild ("planke").gameObject;
		// Puts the player 6 units above the top and clears all fall state, so the next round
		// starts from rest.
		Player.transform.position = new Vector3 (0, curHeight + 6, 0);
		isFalling = false;
		direction = 0;
		Player.SetActive (true);
		playerRigidbody.velocity = Vector3.zero;
		playerRigidbody.useGravity = true;
		fallAnimation = false;
		Player.GetComponent<playerController> ().idle ();
	}

	/// <summary>
	/// Reveals the ladder only when coming from the menu. Between stages restart is already false,
	/// so this only starts the camera move, which sets play when done.
	/// </summary>
	public void startGame(){
		if (restart) {
			for (int i = 0; i < laderParts.Count; i++) {
				((GameObject)laderParts [i]).SetActive (true);
			}

			for (int mc = 0; mc < menuChars.Length; mc++) {
				menuChars [mc].SetActive (false);
			}
		}

		restart = false;

		lerpCamUp = true;
	}
		
	public void die(){
		play = false;
		// Play stops at once so input halts, and endGame runs 1.3 seconds later, again found by
		// name.
		Invoke ("endGame", 1.3f);
	}

	public void endGame(){
		play = false;
		Player.GetComponent<playerController> ().reset ();

		restart = true;

		// Reports the points of the last finished stage, then resets stage and points; the level
		// is rebuilt when MenuManager sends prepareStart from backToMenu.
		menuManager.gameOver (points);
		stage = 1;
		points = 0;
	}
}
