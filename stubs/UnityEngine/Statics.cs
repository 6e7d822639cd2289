// Stand-in for the Unity engine, not Unity itself: its value types and static services (time, screen,
// input, application, log, stored settings), each read or set by the host as a device would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3 (0, 0, 0);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);

		public override string ToString () => string.Format (CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity => new Quaternion (0, 0, 0, 1);

		/// <summary>Degrees about z, then x, then y.</summary>
		public static Quaternion Euler (Vector3 euler) {
			double r = Math.PI / 360;
			double cx = Math.Cos (euler.x * r), sx = Math.Sin (euler.x * r), cy = Math.Cos (euler.y * r), sy = Math.Sin (euler.y * r);
			double cz = Math.Cos (euler.z * r), sz = Math.Sin (euler.z * r);
			return new Quaternion ((float)(sx * cy * cz + cx * sy * sz), (float)(cx * sy * cz - sx * cy * sz),
				(float)(cx * cy * sz - sx * sy * cz), (float)(cx * cy * cz + sx * sy * sz));
		}
	}

	public static class Mathf {
		public static float Lerp (float a, float b, float t) => a + (b - a) * Math.Clamp (t, 0, 1);
		public static int Abs (int value) => Math.Abs (value);
	}

	public static class Random {
		static System.Random rng = new System.Random ();

		public static void InitState (int seed) {
			rng = new System.Random (seed);
		}

		/// <summary>max is excluded.</summary>
		public static int Range (int min, int max) => max <= min ? min : rng.Next (min, max);

		/// <summary>
		/// Excludes max, unlike Unity, whose float Range can return max.
		/// </summary>
		public static float Range (float min, float max) => min + (float)rng.NextDouble () * (max - min);
	}

	public static class Time {
		public static float deltaTime;
		internal static float time;
	}

	public static class Screen {
		public static int width = 1080;
		public static int height = 1920;
	}

	/// <summary>The host sets each frame's input before the step; a press lasts that frame.</summary>
	public static class Input {
		public static Vector3 mousePosition;
		static bool mouseDown;
		static readonly HashSet<string> held = new HashSet<string> (), down = new HashSet<string> ();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float> ();

		public static bool GetMouseButtonDown (int button) => button == 0 && mouseDown;
		public static bool GetKeyDown (string name) => down.Contains (name);
		public static bool GetKey (string name) => held.Contains (name);
		public static bool GetKey (KeyCode key) => held.Contains (key.ToString ().ToLowerInvariant ());
		/// <summary>
		/// The host's value is returned as set, for one frame, unlike Unity, which smooths keyboard
		/// axes over time.
		/// </summary>
		public static float GetAxis (string axisName) => axes.GetValueOrDefault (axisName);

		public static void Touch (float x) {
			mouseDown = true;
			mousePosition = new Vector3 (x, Screen.height / 2, 0);
		}

		public static void Key (string name, bool pressedNow) {
			held.Add (name);
			if (pressedNow)
				down.Add (name);
		}

		public static void Axes (float horizontal, float vertical) {
			axes ["Horizontal"] = horizontal;
			axes ["Vertical"] = vertical;
		}

		internal static void EndFrame () {
			mouseDown = false;
			held.Clear ();
			down.Clear ();
			axes.Clear ();
		}
	}

	public static class Application {
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>Set by Quit; the host's loop ends on it.</summary>
		public static bool quitting;

		public static void Quit () {
			quitting = true;
		}

		/// <summary>There is no browser: the address is printed.</summary>
		public static void OpenURL (string url) {
			Console.WriteLine ("OpenURL " + url);
		}
	}

	public static class Debug {
		public static void Log (object message) {
			Console.WriteLine (message);
		}

		public static void LogError (object message) {
			Console.WriteLine ("Error: " + message);
		}
	}

	/// <summary>Kept in the file that the host names, so a second launch reads what the first stored.</summary>
	public static class PlayerPrefs {
		static readonly Dictionary<string, string> values = new Dictionary<string, string> ();
		static string file;

		public static void Open (string path) {
			values.Clear ();
			file = path;
			if (path != null && File.Exists (path))
				foreach (string[] pair in File.ReadAllLines (path).Select (l => l.Split ('=', 2)))
					values [pair [0]] = pair [1];
		}

		public static bool HasKey (string key) => values.ContainsKey (key);
		public static float GetFloat (string key) => float.Parse (values.GetValueOrDefault (key, "0"), CultureInfo.InvariantCulture);
		public static int GetInt (string key) => int.Parse (values.GetValueOrDefault (key, "0"), CultureInfo.InvariantCulture);

		public static void SetFloat (string key, float value) {
			Set (key, value.ToString (CultureInfo.InvariantCulture));
		}

		public static void SetInt (string key, int value) {
			Set (key, value.ToString (CultureInfo.InvariantCulture));
		}

		static void Set (string key, string value) {
			values [key] = value;
			// The whole file is rewritten on every set, unlike Unity, which writes on Save or at
			// quit.
			if (file != null)
				File.WriteAllLines (file, values.Select (p => p.Key + "=" + p.Value));
		}
	}
}
