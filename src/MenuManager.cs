/*
 * Drives the menu and game-over screens. Start loads the best score, last score, sound flag and
 * ads flag from PlayerPrefs. gameOver receives the final points from GameManager, the score is
 * counted up over scoreCountUpTime, and after the play button appears the interstitial counter
 * gets a turn. backToMenu asks GameManager to rebuild the level and shows the best score. The
 * Soomla store is set up with IAPAssets, and buying the remove-ads item turns ads off for good.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using System;
using Soomla;
using Soomla.Store;

public class MenuManager : MonoBehaviour {


	private float lastPoints;
	private float highscore;

	public Animator anim;
	public GameObject gameManager;
	public Text txtPoints;
	public Text txtHighscore;

	public Text GameOverScore;
	public Text GameOverBest;
	public Text GameOverNewHighscore;
	private bool newHighscore;
	private bool countUp;

	private float timer;


	[Header("Options")]
	public float scoreCountUpTime = 1.5f;

	public int minAd = 2;
	public int maxAd = 4;

	/// <summary>
	/// Static, so the ad count survives a scene reload within one session; ad_counter starts at 1,
	/// and show_ad −1 means no target has been picked yet.
	/// </summary>
	private static int ad_counter = 1;
	private static int show_ad = -1;

	public Image soundOn;
	public Image soundOff;

	public Image soundOn2;
	public Image soundOff2;
	public bool sound = true;
	private bool showAds = true;

	public static LifetimeVG No_Ads_Product = IAPAssets.NO_ADS;

	public GameObject iapPanel;

	void Start() {
		ImmersiveMode.AddCurrentActivity();

		if (GoogleAnalytics.instance)
			GoogleAnalytics.instance.LogScreen("game");
		
		// Each key is written with a default the first time, so the reads below always find a
		// value.
		if (!PlayerPrefs.HasKey ("lastPoints")) {
			PlayerPrefs.SetFloat ("lastPoints", 0);
		}
		lastPoints = PlayerPrefs.GetFloat ("lastPoints");

		if (!PlayerPrefs.HasKey ("highscore")) {
			PlayerPrefs.SetFloat ("highscore", 0);
		}
		highscore = PlayerPrefs.GetFloat ("highscore");
		
		if (!PlayerPrefs.HasKey ("showAds")) {
			PlayerPrefs.SetInt ("showAds", 1);
		}
		
		// Any stored value other than 0 leaves ads on.
		int sa = PlayerPrefs.GetInt ("showAds");
		if (sa == 0) {
			showAds = false;

		} else {
			showAds = true;

		}
		
		if (!PlayerPrefs.HasKey ("sound")) {
			PlayerPrefs.SetInt ("sound", 1);
		}
		
		int s = PlayerPrefs.GetInt ("sound");
		if (s == 0) {
			sound = false;
			soundOff.gameObject.SetActive(true);
			soundOn.gameObject.SetActive(false);

			soundOff2.gameObject.SetActive(true);
			soundOn2.gameObject.SetActive(false);
		} else {
			sound = true;
			soundOff.gameObject.SetActive(false);
			soundOn.gameObject.SetActive(true);

			soundOff2.gameObject.SetActive(false);
			soundOn2.gameObject.SetActive(true);
		}

		initIAP ();

		updateHighscoreText ();
	}

	void Update(){
		if (Input.GetKey(KeyCode.Escape))
		{ 
			Application.Quit();
		}
		
		if (countUp) {
			// Lerp clamps its factor, so the text never passes lastPoints. The check below ends
			// the count-up on the frame after the full value, shows the play button and offers an
			// ad 0.37 seconds later.
			GameOverScore.text = "" + Mathf.Lerp (0, lastPoints, timer / scoreCountUpTime).ToString ("F0");
			if (timer >= scoreCountUpTime) {
				timer = 0;
				countUp = false;
				anim.SetTrigger ("showPlayButton");
				Invoke ("showAd", 0.37f);
				return;
			}
			timer += Time.deltaTime;
		}
	}

	private void showAddDelayed(){
		showAd ();
	}


	public void Play(){
		anim.SetTrigger ("MenuOut");
		gameManager.SendMessage ("startGame");
	}

	public void gameOver(float newPoints){
		anim.SetTrigger ("GameOverIn");

		lastPoints = newPoints;
		// Only a strictly higher score replaces the best; updateGameOverScreen reads and clears
		// newHighscore.
		if (lastPoints > highscore) {
			newHighscore = true;
			PlayerPrefs.SetFloat ("highscore", lastPoints);
			highscore = lastPoints;
		}

		PlayerPrefs.SetFloat ("lastPoints", lastPoints);

		updateGameOverScreen ();
	}

	private void updateGameOverScreen() {
		GameOverScore.text = "0";
		countUp = true;
		GameOverBest.text = "" + highscore.ToString ("F0");
		if (newHighscore) {
			newHighscore = false;
			GameOverNewHighscore.text = "New Highscore!";
		} else {
			// Integer Range excludes 5, so each of the five messages has an equal chance.
			int r = UnityEngine.Random.Range(0, 5);
			if (r == 0) {
				GameOverNewHighscore.text = "Try to get a higher combo";
			} else if (r == 1) {
				GameOverNewHighscore.text = "Well done";
			} else if (r == 2) {
				GameOverNewHighscore.text = "You are getting better";
			} else if (r == 3) {
				GameOverNewHighscore.text = "Be quick to get more points";
			}  else if (r == 4) {
				GameOverNewHighscore.text = "Don't forget to rate";
			}
		}

	 

	}

	public void backToMenu(float newPoints){
		gameManager.SendMessage ("prepareStart");
		anim.SetTrigger ("GameOverOut");

		// −1 keeps the score from the last gameOver; any other value becomes the new score.
		if (newPoints != -1) {
			lastPoints = newPoints;
		}
		if (lastPoints > highscore) {
			newHighscore = true;
			PlayerPrefs.SetFloat ("highscore", lastPoints);
			highscore = lastPoints;
		}

		PlayerPrefs.SetFloat ("lastPoints", lastPoints);

		updateHighscoreText ();
	}

	private void updateHighscoreText() {
		txtPoints.gameObject.SetActive (true);
		txtHighscore.gameObject.SetActive (true);
		txtPoints.text = "" + highscore.ToString ("F0") + "m";
		txtHighscore.text = "Best";
	}

	public void showAd(){
		if (showAds) {
			// show_ad is picked from minAd up to maxAd − 1, so 2 or 3 by default. With a target of
			// 3, the first call raises the counter to 2, the second preloads an ad and raises it
			// to 3, and the third shows it and resets both.
			if (show_ad == -1) {
				show_ad = UnityEngine.Random.Range (minAd, maxAd);
			}

			if (ad_counter >= show_ad) {
				AdmobAd.Instance().ShowInterstitialAd();
				ad_counter = 1;
				show_ad = -1;
			} else if (ad_counter+1 >= show_ad) {
				AdmobAd.Instance().LoadInterstitialAd(true);
				ad_counter++;
			} else {
				ad_counter++;
			}
		}
	}

	/// <summary>
	/// Flips the sound flag and both icon pairs, and stores 1 or 0 so Start restores the setting on
	/// the next launch.
	/// </summary>
	public void mute(){
		if (sound) {
			sound = false;
			soundOff.gameObject.SetActive(true);
			soundOn.gameObject.SetActive(false);

			soundOff2.gameObject.SetActive(true);
			soundOn2.gameObject.SetActive(false);
			PlayerPrefs.SetInt ("sound", 0);
		} else {
			sound = true;
			soundOff.gameObject.SetActive(false);
			soundOn.gameObject.SetActive(true);

			soundOff2.gameObject.SetActive(false);
			soundOn2.gameObject.SetActive(true);
			PlayerPrefs.SetInt ("sound", 1);
		}
	}

	public void rateClicked(){
		UniRate.Instance.RateIfNetworkAvailable ();
	}

	public void openIAP(){
		iapPanel.SetActive (true);
	}

	public void closeIAP(){
		iapPanel.SetActive (false);
	}
	
	/// <summary>
	/// BuyItem starts the market purchase and the result comes back through onItemPurchased; a
	/// UnityException is only logged.
	/// </summary>
	public void noAdsClicked() { 
		try {
			StoreInventory.BuyItem(MenuManager.No_Ads_Product.ItemId);
		} catch (UnityException e) {
			Debug.Log("error on purchase " + e.Message);
		}
	}
	
	/// <summary>
	/// Hooks the purchase and restore events, then initialises the store with the goods listed in
	/// IAPAssets.
	/// </summary>
	private void initIAP() {

		/** Setting event handlers */
		StoreEvents.OnItemPurchased += onItemPurchased; 
		StoreEvents.OnRestoreTransactionsFinished += onRestoreTransactionsFinished;


		/** Initializing... */
		SoomlaStore.Initialize(new IAPAssets());
	}

	public void restoreTransactions() { 
		SoomlaStore.RestoreTransactions();
	}

	/// <summary>
	/// Closes the store panel whatever the result of the restore.
	/// </summary>
	public void onRestoreTransactionsFinished(bool success) {
		iapPanel.SetActive (false);
	}

	/// <summary>
	/// Matches on item id, clears the ads flag for this session and stores 0, so Start keeps ads
	/// off on later launches.
	/// </summary>
	public void onItemPurchased(PurchasableVirtualItem pvi, string payload) {
		if (pvi.ItemId == IAPAssets.NO_ADS.ItemId) { 
			showAds = false;
			PlayerPrefs.SetInt("showAds", 0);
			txtPoints.text = "No Ads";
		}
	}




}
