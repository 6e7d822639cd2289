// Stand-in for the Unity engine, not Unity itself: the components, UI types, attributes and enums that
// the game's scripts use. Art is blank: no meshes, sprites or sounds are drawn or played.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public enum ForceMode { Impulse }
	public enum WrapMode { Default, Once }
	public enum PlayMode { StopAll }
	public enum KeyCode { Escape }
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public class HeaderAttribute : Attribute {
		public HeaderAttribute (string header) {
		}
	}

	public class ExecuteInEditMode : Attribute {
	}

	public class UnityException : Exception {
		public UnityException (string message) : base (message) {
		}
	}

	/// <summary>Moves by its velocity each step and gains gravity while useGravity is on.</summary>
	public class Rigidbody : Component {
		public Vector3 velocity;
		public bool useGravity = true;
		public float mass = 1;

		public void AddForce (Vector3 force, ForceMode mode) {
			velocity += force * (1 / mass);
		}
	}

	/// <summary>A box of this size around its object.</summary>
	public class Collider : Component {
		public Vector3 size = new Vector3 (1, 1, 1);
		public bool isTrigger;
	}

	public class Camera : Component {
		public static Camera main => Engine.Live ().Where (g => g.tag == "MainCamera").Select (g => g.GetComponent<Camera> ()).FirstOrDefault (c => c != null);
	}

	public class AnimationClip : Object {
		public WrapMode wrapMode;
		public float length;
	}

	public class Animation : Component {
		readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip> ();
		readonly Queue<string> queue = new Queue<string> ();
		string playing;
		float since;

		public void AddClip (AnimationClip clip, string newName) {
			clips [newName] = clip;
		}

		public void Play (string animation, PlayMode mode = PlayMode.StopAll) {
			queue.Clear ();
			Begin (animation);
		}

		/// <summary>Starts the clip once the current WrapMode.Once clip has run its length.</summary>
		public void PlayQueued (string animation) {
			if (playing == null)
				Begin (animation);
			else
				queue.Enqueue (animation);
		}

		public bool IsPlaying (string name) => playing == name;

		void Begin (string animation) {
			if (!clips.ContainsKey (animation)) {
				Debug.LogError ("The animation state " + animation + " could not be played because it couldn't be found!");
				return;
			}
			playing = animation;
			since = Time.time;
		}

		internal void Step () {
			if (playing == null || clips [playing].wrapMode != WrapMode.Once || Time.time - since < clips [playing].length)
				return;
			playing = null;
			if (queue.Count > 0)
				Begin (queue.Dequeue ());
		}
	}

	/// <summary>Records the triggers it is given; the host reads the last one (the screens' transitions).</summary>
	public class Animator : Component {
		public string lastTrigger;

		public void SetTrigger (string name) {
			lastTrigger = name;
		}
	}

	public class Canvas : Component {
	}

	public class Font : Object {
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}
}

namespace UnityEngine.UI {

	public class Text : Component {
		public string text = "";
		public Font font;
		public Color color;
	}

	public class Image : Component {
	}
}

namespace UnityEngine.Advertisements {

	/// <summary>The scripts import this namespace and use nothing of it.</summary>
	class Placeholder {
	}
}
