/*
 * These tests drive the game through a Host and run one xUnit fact per behaviour. Each test starts
 * a scene with Launch or Playing, moves simulated time forward with Run, and sends input through
 * Command and Click. It then checks scene objects, PlayerPrefs and the text captured from Console.
 * The constructor sends Console.Out to a StringWriter and Dispose puts it back, so Log holds only
 * what the current test printed. Tests often save Log.Length first and read only the text added
 * after it. Parallel runs are turned off for the assembly because tests share statics such as
 * Console.Out, Camera.main, PlayerPrefs, Market.Pays and MenuManager fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>One test a job of ../shared/jobs.md, on the example's scene, frame step, input and buttons.</summary>
public class JobTests : IDisposable {
	/// <summary>
	/// xUnit creates a new instance for each fact, so every test gets an empty buffer.
	/// </summary>
	readonly StringWriter log = new StringWriter ();
	/// <summary>
	/// The original writer is kept from construction so that Dispose can restore it after the
	/// redirect.
	/// </summary>
	readonly TextWriter console = Console.Out;

	public JobTests () {
		Console.SetOut (log);
	}

	public void Dispose () {
		Console.SetOut (console);
	}

	/// <summary>
	/// Calls Run(0) once, which steps the new scene before any test inspects it.
	/// </summary>
	protected static Host Launch (int seed = 1, bool android = true, string prefs = null) {
		Host h = new Host (seed, android, prefs);
		h.Run (0);
		return h;
	}

	/// <summary>
	/// The 0.6 s wait covers the start-up window that Play_ShowsTheLadder measures (0.4 s plus 0.15
	/// s), so play is already true when this returns.
	/// </summary>
	protected static Host Playing (int seed = 1, bool android = true, string prefs = null) {
		Host h = Launch (seed, android, prefs);
		h.Click ("TapToPlay");
		h.Run (0.6f);
		return h;
	}

	/// <summary>
	/// Exactly one of the three animals under the player must be active. Single throws if none or
	/// more than one is active, so every caller also checks that.
	/// </summary>
	protected static Animation Animal (Host h) => new [] { "Cat", "Dog", "Turtle" }.Select (a => h.player.transform.FindChild (a).gameObject).Single (g => g.activeSelf).GetComponent<Animation> ();

	/// <summary>
	/// Reads Camera.main again on each access, so it always shows the camera's current position.
	/// </summary>
	protected static Vector3 Cam => Camera.main.transform.position;

	/// <summary>Jumps with the enemies out of the way and plays on until the next stage is under way.</summary>
	protected static void FinishStage (Host h) {
		// All enemy clones are turned off, so the jump can only end in the water.
		Host.Clones ("Enemy").ForEach (e => e.SetActive (false));
		h.Command ("tap 540");
		h.Run (6.5f);
	}

	/// <summary>Jumps and puts the player on an enemy, then waits for the game-over screen's ad check.</summary>
	protected static void HitEnemy (Host h) {
		h.Command ("tap 540");
		h.Run (0.1f);
		// Teleports the player onto the first active enemy. The 3.3 s wait covers the game-over
		// sequence in EnemyHit: 1.2 + 0.1 + 0.75 + 0.8 = 2.85 s.
		h.player.transform.position = Host.Clones ("Enemy").First (e => e.activeSelf).transform.position;
		h.Run (3.3f);
	}

	protected string Log => log.ToString ();

	[Fact]
	public void Launch_ShowsBestAndOneIdleAnimalBehindTheMenu () {
		Host h = Launch ();
		Assert.Equal ("0m", h.menu.txtPoints.text);
		Assert.Equal ("Best", h.menu.txtHighscore.text);
		// With no stored prefs, launch still leaves showAds at 1.
		Assert.Equal (1, PlayerPrefs.GetInt ("showAds"));
		Assert.True (Animal (h).IsPlaying ("Idle " + Animal (h).gameObject.name));
		Assert.All (Host.Clones ("LadderPart"), p => Assert.False (p.activeSelf));
		Assert.All (h.menuChars, m => Assert.True (m.activeSelf));
		h.Run (0.5f);
		Assert.Equal (25.5f, h.player.transform.position.y, 3);
	}

	[Fact]
	public void StageBuild_LaysPartsCloudsAndSpacedEnemiesAndReplacesThePreviousBuild () {
		Host h = Launch ();
		h.game.stage = 3;
		h.game.prepareStart ();
		// Stage 3 lays two parts per stage, 6 parts spaced 10 apart. It also places 6 × 4 + 6 = 30
		// clouds, puts the ladder top at 6 × 10 = 60 and the player at 66, and shows 30 points per
		// stage, 3 × 30 = 90m.
		Assert.Equal (new float[] { 0, 10, 20, 30, 40, 50 }, Host.Clones ("LadderPart").Select (p => p.transform.position.y));
		Assert.Equal (6 * 4 + 6, Host.Clones ("Cloud").Count);
		Assert.Equal (60, Host.Clones ("LadderTop").Single ().transform.position.y);
		Assert.NotNull (Host.Clones ("LadderTop").Single ().transform.FindChild ("planke"));
		Assert.Equal (66, h.player.transform.position.y);
		Assert.Equal ("90m", h.game.txtPoints.text);
		List<float> heights = Host.Clones ("Enemy").Select (e => e.transform.position.y).ToList ();
		Assert.Equal (10, heights.Count);
		// Part 0 has no enemies and parts 1 to 5 have two each, for 10 in all. Dividing by 10 and
		// rounding finds an enemy's part, and the pair in each part must be at least 2 apart in
		// height.
		for (int part = 1; part < 6; part++) {
			float[] inPart = heights.Where (y => Math.Round (y / 10) == part).ToArray ();
			Assert.Equal (2, inPart.Length);
			Assert.True (Math.Abs (inPart [0] - inPart [1]) >= 2);
		}
	}

	[Fact]
	public void Play_ShowsTheLadderAndStartsOnceTheCameraHasRisen () {
		Host h = Launch ();
		h.Click ("TapToPlay");
		Assert.Equal ("MenuOut", h.anim.lastTrigger);
		Assert.All (Host.Clones ("LadderPart"), p => Assert.True (p.activeSelf));
		Assert.All (h.menuChars, m => Assert.False (m.activeSelf));
		// A tap 0.4 s after TapToPlay is ignored: play stays false and no upward velocity is
		// added. After another 0.15 s play starts and the camera sits 4 below the player.
		h.Run (0.4f);
		h.Command ("tap 540");
		Assert.False (h.game.play);
		Assert.Equal (0, h.player.GetComponent<Rigidbody> ().velocity.y);
		h.Run (0.15f);
		Assert.True (h.game.play);
		Assert.Equal (h.player.transform.position.y - 4, Cam.y, 3);
	}

	[Fact]
	public void Jump_PushesUpMovesThePlankAndPlaysTheFallClipOnTheWayDown () {
		Host h = Playing ();
		Transform plank = Host.Clones ("LadderTop").Single ().transform.FindChild ("planke");
		float z = plank.position.z;
		Rigidbody body = h.player.GetComponent<Rigidbody> ();
		string name = Animal (h).gameObject.name;
		h.Command ("tap 540");
		// A jump sets vertical velocity to 7 and pushes the plank 2 along z.
		Assert.Equal (7, body.velocity.y, 3);
		Assert.Equal (z + 2, plank.position.z, 3);
		Assert.True (Animal (h).IsPlaying ("Jump Up " + name));
		// Steps one Run(0) at a time until the body is no longer rising, so the fall clip is
		// checked at the turn.
		while (body.velocity.y >= 0)
			h.Run (0);
		Assert.True (Animal (h).IsPlaying ("Fall " + name));
		h.Run (2);
		// After 2 s gravity is off and the descent stays between -12.2 and -12.
		Assert.False (body.useGravity);
		Assert.InRange (body.velocity.y, -12.2f, -12);

		// A new host checks that the up key jumps the same as a middle tap.
		h = Playing ();
		h.Command ("key up");
		Assert.Equal (7, h.player.GetComponent<Rigidbody> ().velocity.y, 3);
	}

	[Fact]
	public void Steer_MovesSidewaysStopsAtTheEdgeAndKeepsDirectionOnAMiddleTap () {
		Host h = Playing ();
		// The first middle tap jumps, and a tap at 900 moves 0.15 to the right. A second middle
		// tap keeps the same direction and adds another 0.15, giving 0.30.
		h.Command ("tap 540");
		h.Command ("tap 900");
		Assert.Equal (0.15f, h.player.transform.position.x, 3);
		h.Command ("tap 540");
		Assert.Equal (0.30f, h.player.transform.position.x, 3);
		h.Command ("hold left 0.1");
		Assert.Equal (-0.60f, h.player.transform.position.x, 3);
		// Half a second of leftward motion stops at the edge, x = -4.5.
		h.Run (0.5f);
		Assert.Equal (-4.5f, h.player.transform.position.x);
		h.Command ("tap 900");
		h.Run (0.2f);
		// Thirteen steps of 0.15 to the right move the player from -4.5 to -2.55.
		Assert.Equal (-4.5f + 13 * 0.15f, h.player.transform.position.x, 3);
	}

	[Fact]
	public void CameraFollow_StaysFourBelowTheFallingPlayerAndNeverBelowOne () {
		Host h = Playing ();
		Host.Clones ("Enemy").ForEach (e => e.SetActive (false));
		h.Command ("tap 540");
		h.Run (1.5f);
		Assert.Equal (h.player.transform.position.y - 4, Cam.y, 3);
		// Once the player is at height 4 or lower, y - 4 is at most 0, so the camera holds at its
		// floor of 1.
		while (h.player.transform.position.y > 4)
			h.Run (0);
		Assert.Equal (1, Cam.y);
	}

	[Fact]
	public void EnemyPatrol_FirstEnemyOfAPartWalksItsOwnSideBetweenItsBounds () {
		Host h = Launch ();
		h.game.stage = 5;
		h.game.prepareStart ();
		// Even indices are taken as the first enemy of each part, so this depends on Clones
		// listing each part's pair in order.
		List<GameObject> firsts = Host.Clones ("Enemy").Where ((e, i) => i % 2 == 0).ToList ();
		List<float>[] xs = firsts.Select (e => new List<float> ()).ToArray ();
		// The callback runs each frame and records one x sample per tracked enemy.
		h.Run (15, _ => {
			for (int i = 0; i < firsts.Count; i++)
				xs [i].Add (firsts [i].transform.position.x);
		});
		// The first two samples are dropped. Each enemy must then stay on one side between
		// distances 1 and 5 and move at most 0.051 per frame. It must reach 5 and come back below
		// 4.9 after that.
		foreach (List<float> x in xs.Select (x => x.Skip (2).ToList ())) {
			float side = Math.Sign (x [0]);
			Assert.All (x, v => Assert.InRange (v * side, 1, 5));
			Assert.All (x.Zip (x.Skip (1), (a, b) => Math.Abs (b - a)), step => Assert.InRange (step, 0, 0.051f));
			Assert.Equal (5, x.Max (v => v * side), 3);
			Assert.InRange (x.Min (v => v * side), 1, 4);
			Assert.Contains (x.SkipWhile (v => v * side < 5), v => v * side < 4.9f);
		}
		// At least one tracked enemy must finish on each side.
		Assert.Contains (xs, x => x.Last () < 0);
		Assert.Contains (xs, x => x.Last () > 0);
	}

	[Fact]
	public void EnemyHit_EndsTheRunAndCountsThePointsUpOnTheGameOverScreen () {
		Host h = Playing ();
		FinishStage (h);
		h.Command ("tap 540");
		h.Run (0.1f);
		// First() here does not filter on activeSelf, because FinishStage turned the earlier
		// enemies off and the next stage made new ones.
		h.player.transform.position = Host.Clones ("Enemy").First ().transform.position;
		h.Run (0);
		Assert.False (h.game.play);
		h.Run (1.2f);
		Assert.Equal ("MenuOut", h.anim.lastTrigger);
		h.Run (0.1f);
		Assert.Equal ("GameOverIn", h.anim.lastTrigger);
		// Stage 1 gives 30 points, which become both the highscore and lastPoints.
		Assert.Equal ("New Highscore!", h.menu.GameOverNewHighscore.text);
		Assert.Equal ("30", h.menu.GameOverBest.text);
		Assert.Equal (30, PlayerPrefs.GetFloat ("highscore"));
		Assert.Equal (30, PlayerPrefs.GetFloat ("lastPoints"));
		h.Run (0.75f);
		// After 0.75 s of counting the shown score is between 12 and 18. After 0.8 s more it
		// reaches 30, and the play button is triggered.
		Assert.InRange (int.Parse (h.menu.GameOverScore.text), 12, 18);
		h.Run (0.8f);
		Assert.Equal ("30", h.menu.GameOverScore.text);
		Assert.Equal ("showPlayButton", h.anim.lastTrigger);
	}

	[Fact]
	public void Water_SplashesAndBuildsTheNextStage () {
		Host h = Playing ();
		Host.Clones ("Enemy").ForEach (e => e.SetActive (false));
		h.Command ("tap 540");
		// The tap at 900 also steers, and the loop steps until play ends, at the splash.
		h.Command ("tap 900");
		while (h.game.play)
			h.Run (0);
		Assert.Equal (h.player.transform.position.x, Host.Clones ("Splash").Single ().transform.position.x);
		Assert.True (Animal (h).IsPlaying ("Success " + Animal (h).gameObject.name));
		h.Run (1.5f);
		// Next comes stage 2: 60m and 2 × 2 = 4 ladder parts.
		Assert.Equal (2, h.game.stage);
		Assert.Equal ("60m", h.game.txtPoints.text);
		Assert.Equal (4, Host.Clones ("LadderPart").Count);
		h.Run (0.5f);
		Assert.True (h.game.play);
		Assert.Equal (h.player.transform.position.y - 4, Cam.y, 3);
	}

	[Fact]
	public void Back_RebuildsStageOneBehindTheMenu () {
		Host h = Playing ();
		FinishStage (h);
		HitEnemy (h);
		// Click returns whether the named button could be pressed.
		Assert.True (h.Click ("Back"));
		Assert.Equal ("GameOverOut", h.anim.lastTrigger);
		// Back rebuilds stage 1 (two hidden parts), and the menu shows the stored best of 30m.
		Assert.Equal (2, Host.Clones ("LadderPart").Count);
		Assert.All (Host.Clones ("LadderPart"), p => Assert.False (p.activeSelf));
		Assert.Equal ("30m", h.menu.txtPoints.text);
	}

	[Fact]
	public void Persist_ASecondLaunchShowsTheStoredBestSoundAndAds () {
		// A temp file holds prefs for two launches. The second launch uses seed 2 and reads what
		// the first one saved.
		string prefs = Path.GetTempFileName ();
		Host h = Playing (1, false, prefs);
		FinishStage (h);
		HitEnemy (h);
		h.Click ("Back");
		h.Click ("MuteIOS");
		h.Click ("IAP");
		Market.Pays = true;
		try {
			h.Click ("NoAds");
		} finally {
			Market.Pays = false;
		}
		h = Launch (2, false, prefs);
		Assert.Equal ("30m", h.menu.txtPoints.text);
		Assert.True (h.menu.soundOff2.gameObject.activeInHierarchy);
		// Only output from the three showAd calls is checked. With the purchase stored, none of
		// them logs an ad.
		int before = Log.Length;
		h.menu.showAd ();
		h.menu.showAd ();
		h.menu.showAd ();
		Assert.DoesNotContain ("AdmobAd", Log.Substring (before));
	}

	[Fact]
	public void Ads_EveryTwoOrThreeGameOversAnInterstitialLoadedOneGameOverBefore () {
		// Reflection sets the private static counters ad_counter and show_ad to known values
		// before the game-over loop. Statics keep their values between tests.
		typeof (MenuManager).GetField ("ad_counter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue (null, 1);
		typeof (MenuManager).GetField ("show_ad", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue (null, -1);
		Host h = Launch (3);
		string events = "";
		for (int i = 0; i < 7; i++) {
			int before = Log.Length;
			h.Click ("TapToPlay");
			h.Run (0.6f);
			HitEnemy (h);
			// One letter per game over: S if an ad was shown, L if one was only loaded, - for
			// neither. Shown takes precedence.
			events += Log.Substring (before).Contains ("shown") ? "S" : Log.Substring (before).Contains ("loaded") ? "L" : "-";
			h.Click ("Back");
		}
		// The pattern allows an S only right after an L, with at most one - before each load. An S
		// after index 4 shows that showing repeats.
		Assert.Matches ("^((-?LS)+)-?L?$", events);
		Assert.Contains ("-LS", events);
		Assert.Contains ("S", events.Substring (4));
	}

	[Fact]
	public void Mute_SwapsBothIconPairsAndStoresTheSetting () {
		Host h = Launch ();
		h.Click ("MuteAndroid");
		Assert.True (h.menu.soundOff.gameObject.activeSelf && h.menu.soundOff2.gameObject.activeSelf);
		Assert.False (h.menu.soundOn.gameObject.activeSelf || h.menu.soundOn2.gameObject.activeSelf);
		// Sound is stored as 1 for on and 0 for off.
		Assert.Equal (0, PlayerPrefs.GetInt ("sound"));
		h.Click ("MuteAndroid");
		Assert.True (h.menu.soundOn.gameObject.activeSelf && h.menu.soundOn2.gameObject.activeSelf);
		Assert.Equal (1, PlayerPrefs.GetInt ("sound"));
	}

	[Fact]
	public void Rate_OpensTheMarketPageOnlyWhenTheNetworkIsReachable () {
		Host h = Launch ();
		h.Click ("Rate");
		Assert.Contains ("OpenURL market://details?id=com.example.ladderfall", Log);
		Application.internetReachability = NetworkReachability.NotReachable;
		int before = Log.Length;
		h.Click ("Rate");
		// Reachability is restored right after the click, before the assertion runs.
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Assert.DoesNotContain ("OpenURL", Log.Substring (before));
	}

	[Fact]
	public void Store_OpensAndClosesThePanelAndBuysNoAdsOnlyWhenTheMarketPays () {
		Host h = Launch (1, false);
		h.Click ("IAP");
		Assert.True (h.menu.iapPanel.activeSelf);
		h.Click ("CloseIAP");
		Assert.False (h.menu.iapPanel.activeSelf);
		h.Click ("IAP");
		h.Click ("NoAds");
		// If the market does not pay, the purchase is only logged: showAds stays 1 and the points
		// text is unchanged.
		Assert.Contains ("Market: rotaty_remove_ads not paid", Log);
		Assert.Equal (1, PlayerPrefs.GetInt ("showAds"));
		Assert.Equal ("0m", h.menu.txtPoints.text);
		Market.Pays = true;
		try {
			h.Click ("NoAds");
		} finally {
			Market.Pays = false;
		}
		Assert.Equal (0, PlayerPrefs.GetInt ("showAds"));
		Assert.Equal ("No Ads", h.menu.txtPoints.text);
		h.Click ("Restore");
		Assert.False (h.menu.iapPanel.activeSelf);

		// A product with an unknown id triggers the purchase-error path. The real product is put
		// back in finally.
		LifetimeVG good = MenuManager.No_Ads_Product;
		MenuManager.No_Ads_Product = new LifetimeVG ("Other", "", "unknown_id", good.PurchaseType);
		try {
			h.Click ("IAP");
			h.Click ("NoAds");
		} finally {
			MenuManager.No_Ads_Product = good;
		}
		Assert.Contains ("error on purchase", Log);
	}

	[Fact]
	public void GuiOptions_ShowThePlatformsButtonsAndStyleTheTaggedTexts () {
		Host h = Launch ();
		// The Android layout shows three buttons, in the dictionary's order.
		Assert.Equal (new [] { "TapToPlay", "MuteAndroid", "Rate" }, h.buttons.Where (b => b.Value.activeInHierarchy).Select (b => b.Key));
		Assert.Same (h.gui.textOptions.primaryFont, h.menu.txtHighscore.font);
		Assert.Equal (h.gui.textOptions.textColor, h.menu.txtPoints.color);
		Assert.Equal (h.gui.textOptions.textColor2, h.menu.txtHighscore.color);
		h.gameOverPanel.SetActive (true);
		// Steps one frame so the panel, now active, has applied the third text colour.
		Engine.Step (Host.Frame);
		Assert.Equal (h.gui.textOptions.textColor3, h.menu.GameOverNewHighscore.color);
		h = Launch (1, false);
		h.gui.useTapToPlay = false;
		h.Run (0);
		Assert.Equal (new [] { "Play", "MuteIOS", "IAP", "Rate" }, h.buttons.Where (b => b.Value.activeInHierarchy).Select (b => b.Key));
	}

	[Fact]
	public void MenuCharacters_SplashEveryThreeToSixSecondsThenAnotherClip () {
		Host h = Launch ();
		Animation anim = h.menuChars [0].GetComponent<Animation> ();
		GameObject splash = h.menuChars [0].transform.FindChild ("Splash").gameObject;
		List<int> starts = new List<int> ();
		bool was = false;
		// The callback gets the frame index, and starts records each frame where Splash begins to
		// play.
		h.Run (20, i => {
			if (anim.IsPlaying ("Splash") && !was)
				starts.Add (i);
			was = anim.IsPlaying ("Splash");
		});
		// Frame counts are turned into seconds with Host.Frame. The first splash falls within 1 to
		// 3.1 s, and later gaps within 2.9 to 6.1 s.
		Assert.InRange (starts [0] * Host.Frame, 1, 3.1f);
		Assert.All (starts.Zip (starts.Skip (1), (a, b) => (b - a) * Host.Frame), d => Assert.InRange (d, 2.9f, 6.1f));
		while (!anim.IsPlaying ("Splash"))
			h.Run (0);
		Assert.True (splash.activeSelf);
		// About a second later the splash object is off again, and one of Idle, Wave or Look is
		// playing.
		h.Run (1.05f);
		Assert.False (splash.activeSelf);
		Assert.Contains (new [] { "Idle", "Wave", "Look" }, anim.IsPlaying);
	}

	[Fact]
	public void ImmersiveModeAndAnalytics_AreCalledAtLaunch () {
		Launch ();
		// Splitting on the message gives one more piece than it has matches, so this asserts
		// exactly two matches.
		Assert.Equal (2, Log.Split ("ImmersiveMode: the activity goes immersive").Length - 1);
		Assert.Contains ("GoogleAnalytics: screen game", Log);
	}

	[Fact]
	public void Escape_QuitsTheProgram () {
		Host h = Launch ();
		h.Command ("key escape");
		Assert.True (Application.quitting);
	}

	[Fact]
	public void MoveCam_PansByAThirdOfEachAxis () {
		Host h = Launch ();
		h.Command ("axis 3 -1.5");
		// x pans by 3 / 3 = 1, and z stays at -10.
		Assert.Equal (new Vector3 (1, 0.5f, -10), Cam);
	}

	[Fact]
	public void Highscore_IsReplacedOnlyByAHigherScore () {
		Host h = Playing ();
		FinishStage (h);
		HitEnemy (h);
		h.Click ("Back");
		h.Click ("TapToPlay");
		h.Run (0.6f);
		HitEnemy (h);
		Assert.Equal ("30", h.menu.GameOverBest.text);
		Assert.NotEqual ("New Highscore!", h.menu.GameOverNewHighscore.text);
		Assert.Equal (30, PlayerPrefs.GetFloat ("highscore"));
		// A run with no points leaves the best at 30 and the "New Highscore!" text unused. It
		// resets lastPoints to 0.
		Assert.Equal (0, PlayerPrefs.GetFloat ("lastPoints"));
	}

	[Fact]
	public void Settings_AreReadBackAtLaunchAndOnlyZeroTurnsAdsOff () {
		string prefs = Path.GetTempFileName ();
		// Prefs are stored as key=value lines. showAds=2 is not zero, so three showAd calls still
		// reach an interstitial.
		File.WriteAllLines (prefs, new [] { "highscore=90", "sound=0", "showAds=2", "lastPoints=60" });
		Host h = Launch (1, true, prefs);
		Assert.Equal ("90m", h.menu.txtPoints.text);
		Assert.True (h.menu.soundOff.gameObject.activeInHierarchy);
		Assert.False (h.menu.soundOn.gameObject.activeSelf);
		for (int i = 0; i < 3; i++)
			h.menu.showAd ();
		Assert.Contains ("AdmobAd: interstitial", Log);
	}
}
