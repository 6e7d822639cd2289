// The host's part that Unity plays for the real game: it builds the game's scene in code, as the scene
// file would, runs frames at 60 a second and feeds typed input and button clicks, printing the screen.
// Art is blank: no meshes, sprites or sounds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds a whole playable scene in code on a freshly reset engine and then drives it from the
/// console: Main reads lines, Command turns each into frames of simulated input through Run or into
/// a button press through Click, and Show prints a text picture of the screen. Buttons are
/// registered by name in two dictionaries kept in step, one for the object and one for the action a
/// press runs, so Click can refuse a button whose object is hidden. No Animator controller exists
/// here, so Panels derives which screen is visible from the Animator's last trigger after every
/// frame and every click. The constructor must come before any Run or Show, since it resets the
/// engine, seeds the random generator and opens the prefs file that everything later reads.
/// </summary>
public class Host {
	/// <summary>
	/// One sixtieth of a second; Run divides a duration by it, so 0.5 seconds becomes 30 frames.
	/// </summary>
	public const float Frame = 1f / 60;
	/// <summary>
	/// Child names under the player; Show finds the animal on screen as the first of these whose
	/// object is active.
	/// </summary>
	static readonly string[] animals = { "Cat", "Dog", "Turtle" };
	/// <summary>
	/// Each animal's clips are named move, space, animal, such as "Jump Up Cat", and Show reports
	/// the first of them that is playing.
	/// </summary>
	static readonly string[] moves = { "Jump Up", "Fall", "Idle", "Success" };
	/// <summary>
	/// Clip names given to every menu character, each one second long.
	/// </summary>
	static readonly string[] charClips = { "Idle", "Wave", "Look", "Splash" };

	public readonly GameObject player, canvas, menuPanel, gameOverPanel;
	public readonly GameManager game;
	public readonly MenuManager menu;
	public readonly GUI gui;
	public readonly Animator anim;
	public readonly GameObject[] menuChars = new GameObject[2];
	public readonly Dictionary<string, GameObject> buttons = new Dictionary<string, GameObject> ();
	/// <summary>
	/// The action for each button name; Button writes this and buttons together, so both always
	/// hold the same keys.
	/// </summary>
	readonly Dictionary<string, Action> presses = new Dictionary<string, Action> ();

	/// <summary>The scene as the game's scene file holds it, on a fresh engine.</summary>
	public Host (int seed, bool android, string prefs) {
		// Resetting first marks objects from an earlier Host in the same process destroyed and
		// clears pending Invokes and the clock, so they cannot reach the new scene.
		Engine.Reset ();
		// A fixed seed makes every random choice in a run repeatable.
		UnityEngine.Random.InitState (seed);
		// A null path keeps the settings in memory only; nothing is read or written to disk.
		PlayerPrefs.Open (prefs);
		// Set before any rate press, because the rating address is built from this id.
		UniRate.Instance.appBundleID = "com.example.ladderfall";

		// The player comes first, so its Start picks the animal before GameManager.Start shows it idling.
		player = new GameObject ("Player") { tag = "Player" };
		player.AddComponent<Rigidbody> ();
		player.AddComponent<Collider> ();
		playerController pc = player.AddComponent<playerController> ();
		pc.cat = Animal (animals [0]);
		pc.dog = Animal (animals [1]);
		pc.turtle = Animal (animals [2]);

		canvas = new GameObject ("Canvas");
		canvas.AddComponent<Canvas> ();
		anim = canvas.AddComponent<Animator> ();
		menuPanel = Child ("Menu", canvas, Vector3.zero);
		gameOverPanel = Child ("GameOver", canvas, Vector3.zero);

		GameObject gm = new GameObject ("GameManager");
		game = gm.AddComponent<GameManager> ();
		game.Player = player;
		game.laderPart = Prefab ("LadderPart");
		game.laderTop = Prefab ("LadderTop");
		// The plank sits 4.5 above the ladder top and 1 toward the camera, with a solid 3x1x1 box
		// whose top is at y 5; once a ladder top is cloned, a falling 1-unit body lands on it when
		// within 2 of its centre in x and between z -2 and 0.
		Child ("planke", game.laderTop, new Vector3 (0, 4.5f, -1)).AddComponent<Collider> ().size = new Vector3 (3, 1, 1);
		GameObject enemy = Prefab ("Enemy");
		enemy.AddComponent<enemyController> ();
		// A trigger box: the engine calls OnTriggerEnter on the enemy's scripts, and on the
		// body's, when a solid rigidbody box first overlaps it.
		enemy.AddComponent<Collider> ().isTrigger = true;
		game.enemys = new [] { enemy };
		game.clouds = new [] { Prefab ("Cloud") };
		game.txtPoints = Label ("Height", "text", canvas);
		for (int i = 0; i < menuChars.Length; i++) {
			menuChars [i] = new GameObject ("MenuChar" + i);
			MenuChar (menuChars [i]);
		}
		game.menuChars = menuChars;

		menu = new GameObject ("MenuManager").AddComponent<MenuManager> ();
		menu.anim = anim;
		menu.gameManager = gm;
		menu.txtPoints = Label ("Points", "text", menuPanel);
		menu.txtHighscore = Label ("Best", "text2", menuPanel);
		menu.GameOverScore = Label ("GameOverScore", "text", gameOverPanel);
		menu.GameOverBest = Label ("GameOverBest", "text2", gameOverPanel);
		menu.GameOverNewHighscore = Label ("GameOverMessage", "text3", gameOverPanel);
		gui = new GameObject ("GUI").AddComponent<GUI> ();
		gui.isAndoid = android;
		gui.textOptions = new GUI.TextOptions { primaryFont = new Font { name = "Font" }, textColor2 = new Color (1, 0.8f, 0, 1), textColor3 = new Color (1, 0, 0, 1) };
		// Both the tap area and the play button run the same Play action.
		gui.tapToPlay = Button ("TapToPlay", menuPanel, menu.Play);
		gui.playButton = Button ("Play", menuPanel, menu.Play);
		gui.muteButtonAndroid = Button ("MuteAndroid", menuPanel, menu.mute);
		gui.muteButtonIOS = Button ("MuteIOS", menuPanel, menu.mute);
		gui.IAPButton = Button ("IAP", menuPanel, menu.openIAP);
		// The sound icons are children of the mute buttons, so Show lists them only while their
		// button, and the panel above it, are active.
		menu.soundOn = Child ("SoundOn", gui.muteButtonAndroid, Vector3.zero).AddComponent<Image> ();
		menu.soundOff = Child ("SoundOff", gui.muteButtonAndroid, Vector3.zero).AddComponent<Image> ();
		menu.soundOn2 = Child ("SoundOn2", gui.muteButtonIOS, Vector3.zero).AddComponent<Image> ();
		menu.soundOff2 = Child ("SoundOff2", gui.muteButtonIOS, Vector3.zero).AddComponent<Image> ();
		Button ("Rate", menuPanel, menu.rateClicked);
		Button ("Back", gameOverPanel, () => menu.backToMenu (-1));
		menu.iapPanel = Child ("IAPPanel", canvas, Vector3.zero);
		// Hidden at start, so its three buttons fail in Click until the panel is activated.
		menu.iapPanel.SetActive (false);
		Button ("NoAds", menu.iapPanel, menu.noAdsClicked);
		Button ("Restore", menu.iapPanel, menu.restoreTransactions);
		Button ("CloseIAP", menu.iapPanel, menu.closeIAP);

		// The tag is what Camera.main looks for, and Show reads the camera's position through it.
		GameObject cam = new GameObject ("Main Camera") { tag = "MainCamera" };
		cam.transform.position = new Vector3 (0, 1, -10);
		cam.AddComponent<Camera> ();
		cam.AddComponent<camController> ().player = player;
		cam.AddComponent<MoveCam> ();
		GameObject pool = new GameObject ("Pool");
		// The water box spans 12 by 1 by 4 around y -5; a body at x 5.5 with a 1-wide box still
		// touches it, since 5.5 times 2 is 11, below 12 plus 1.
		pool.transform.position = new Vector3 (0, -5, 0);
		Collider water = pool.AddComponent<Collider> ();
		water.size = new Vector3 (12, 1, 4);
		water.isTrigger = true;
		pool.AddComponent<waterTrigger> ().splash = Prefab ("Splash");
		new GameObject ("ImmersiveMode").AddComponent<ImmersiveModeInitializer> ();
		new GameObject ("GoogleAnalytics").AddComponent<GoogleAnalytics> ();
		// Called once before any frame, when no trigger is set, so the menu shows and the
		// game-over panel is hidden from the start.
		Panels ();
	}

	/// <summary>
	/// Marked as an asset, the object's scripts neither start nor update and physics ignores it;
	/// only clones, named with a "(Clone)" suffix, join the scene.
	/// </summary>
	static GameObject Prefab (string name) {
		GameObject go = new GameObject (name);
		Engine.Prefab (go);
		return go;
	}

	/// <summary>
	/// The offset is from the parent's current world position, and the child then keeps that offset
	/// when the parent moves.
	/// </summary>
	static GameObject Child (string name, GameObject parent, Vector3 offset) {
		GameObject go = new GameObject (name);
		go.transform.parent = parent.transform;
		go.transform.position = parent.transform.position + offset;
		return go;
	}

	/// <summary>
	/// Every clip gets the same length and the default wrap mode; the engine's Animation step ends
	/// only WrapMode.Once clips, so these play until another clip replaces them.
	/// </summary>
	static Animation Clips (GameObject go, IEnumerable<string> names, float length) {
		Animation a = go.AddComponent<Animation> ();
		foreach (string name in names)
			a.AddClip (new AnimationClip { name = name, length = length }, name);
		return a;
	}

	GameObject Animal (string animal) {
		GameObject go = Child (animal, player, Vector3.zero);
		Clips (go, moves.Select (m => m + " " + animal), 0.5f);
		return go;
	}

	void MenuChar (GameObject go) {
		menuCharacter mc = go.AddComponent<menuCharacter> ();
		mc.anims = charClips.Select (n => new AnimationClip { name = n, length = 1 }).ToArray ();
		Animation a = go.AddComponent<Animation> ();
		foreach (AnimationClip clip in mc.anims)
			a.AddClip (clip, clip.name);
		// Starts hidden; Show adds "with splash" to a menu character only while this child is
		// active.
		mc.splash = Child ("Splash", go, Vector3.zero);
		mc.splash.SetActive (false);
	}

	/// <summary>
	/// The tag is set before the Text is added, and the Text is returned so the caller can keep it
	/// in a script field.
	/// </summary>
	Text Label (string name, string tag, GameObject panel) {
		GameObject go = Child (name, panel, Vector3.zero);
		go.tag = tag;
		return go.AddComponent<Text> ();
	}

	GameObject Button (string name, GameObject parent, Action press) {
		// A repeated name replaces the earlier button in both dictionaries.
		buttons [name] = Child (name, parent, Vector3.zero);
		presses [name] = press;
		return buttons [name];
	}

	/// <summary>Frames for the given seconds, each with the input that <paramref name="input"/> sets.</summary>
	public void Run (float seconds, Action<int> input = null) {
		// The frame count is seconds over Frame, rounded, but at least 1: 0 gives one frame and
		// 2.5 gives 150. A quit during a frame stops the loop before the next one.
		for (int i = 0; i < Math.Max (1, (int)Math.Round (seconds / Frame)) && !Application.quitting; i++) {
			// Input is set before each step because the step clears it at its end; the frame index
			// lets a caller vary input over the run.
			input?.Invoke (i);
			Engine.Step (Frame);
			// Updates the panels every frame so a trigger set during the step shows at once.
			Panels ();
		}
	}

	/// <summary>The screens' transitions, which the Animator's controller plays in the real scene.</summary>
	void Panels () {
		string t = anim.lastTrigger;
		// No trigger yet, or GameOverOut, shows the menu; GameOverIn or showPlayButton shows the
		// game-over panel; any other trigger hides both.
		menuPanel.SetActive (t == null || t == "GameOverOut");
		gameOverPanel.SetActive (t == "GameOverIn" || t == "showPlayButton");
	}

	/// <summary>Presses a button between frames, as a click does, when its object is active.</summary>
	public bool Click (string name) {
		// An unknown name or a button under a hidden parent returns false and runs nothing.
		if (!buttons.TryGetValue (name, out GameObject b) || !b.activeInHierarchy)
			return false;
		presses [name] ();
		// Panels are refreshed here too, since a press may set a trigger between frames.
		Panels ();
		return true;
	}

	public void Command (string line) {
		string[] w = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		// Numbers parse in the invariant culture, so "0.5" works on any machine; a missing or
		// non-numeric argument throws.
		Func<int, float> arg = i => float.Parse (w [i], CultureInfo.InvariantCulture);
		// An empty line yields null here and falls to the help text.
		switch (w.FirstOrDefault ()) {
		case "wait": Run (arg (1)); break;
		// One frame with a touch at that horizontal position, at half the screen's height.
		case "tap": Run (0, _ => Input.Touch (arg (1))); break;
		case "key": Run (0, _ => Input.Key (w [1], true)); break;
		// The key is held on every frame of the duration but counts as just pressed only on frame
		// 0: "hold left 0.5" gives 30 held frames, one key-down.
		case "hold": Run (arg (2), i => Input.Key (w [1], i == 0)); break;
		case "axis": Run (0, _ => Input.Axes (arg (1), arg (2))); break;
		case "click":
			if (!Click (w [1]))
				Console.WriteLine ("no active button " + w [1]);
			break;
		default: Console.WriteLine ("commands: wait S, tap X, key NAME, hold NAME S, axis H V, click NAME"); break;
		}
	}

	/// <summary>
	/// Counts clones in the scene, active or not, by the "(Clone)" suffix that Instantiate adds;
	/// assets and destroyed objects are left out.
	/// </summary>
	public static List<GameObject> Clones (string name) => Engine.Scene ().Where (g => g.name == name + "(Clone)").ToList ();

	/// <summary>What the screen shows.</summary>
	public string Show () {
		List<GameObject> scene = Engine.Scene ();
		GameObject animal = animals.Select (a => player.transform.FindChild (a).gameObject).FirstOrDefault (g => g.activeSelf);
		// "-" when no animal is active or none of its move clips is playing.
		string clip = animal == null ? "-" : moves.Select (m => m + " " + animal.name).FirstOrDefault (animal.GetComponent<Animation> ().IsPlaying) ?? "-";
		return string.Join ("\n",
			"texts: " + string.Join (" | ", scene.Where (g => g.activeInHierarchy && g.GetComponent<Text> () != null).Select (g => g.name + " \"" + g.GetComponent<Text> ().text + "\"")),
			"buttons: " + string.Join (" ", buttons.Where (b => b.Value.activeInHierarchy).Select (b => b.Key)),
			"icons: " + string.Join (" ", scene.Where (g => g.activeInHierarchy && g.GetComponent<Image> () != null).Select (g => g.name)),
			"trigger: " + (anim.lastTrigger ?? "-"),
			"player: " + (player.activeInHierarchy ? (animal?.name + " at " + player.transform.position + " playing " + clip) : "hidden"),
			"menu characters: " + string.Join (", ", menuChars.Where (m => m.activeSelf).Select (m => m.name + " " + (charClips.FirstOrDefault (m.GetComponent<Animation> ().IsPlaying) ?? "-")
				+ (m.transform.FindChild ("Splash").gameObject.activeSelf ? " with splash" : ""))),
			"camera: " + Camera.main.transform.position,
			"ladder parts: " + Clones ("LadderPart").Count + " (" + Clones ("LadderPart").Count (g => g.activeSelf) + " shown) + top " + Clones ("LadderTop").Count
				+ ", enemies: " + Clones ("Enemy").Count + ", clouds: " + Clones ("Cloud").Count);
	}

	/// <summary>Arguments: a random seed (random when none), Android or iOS, the prefs file.</summary>
	public static void Main (string[] args) {
		// Without a seed argument the tick count varies each launch.
		int seed = args.Length > 0 ? int.Parse (args [0]) : Environment.TickCount;
		Console.WriteLine ("seed " + seed + ", screen " + Screen.width + "x" + Screen.height);
		// Android unless the second argument is exactly "iOS"; the third argument, if any, is the
		// prefs file.
		Host host = new Host (seed, args.Length < 2 || args [1] != "iOS", args.Length > 2 ? args [2] : null);
		// One frame runs every Start before the first screen is printed.
		host.Run (0);
		Console.WriteLine (host.Show ());
		string line;
		// Ends at the end of input or once the game quits.
		while (!Application.quitting && (line = Console.ReadLine ()) != null) {
			Console.WriteLine ("> " + line);
			host.Command (line);
			Console.WriteLine (Application.quitting ? "quit" : host.Show ());
		}
	}
}
