// Stand-in for the Unity engine, not Unity itself: the scene's objects, components and scripts, and the
// frame step that the host (example/) calls. Only what the game's scripts and the host use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public string name;

		internal virtual bool alive => true;

		/// <summary>False for null and for a destroyed object, as in Unity.</summary>
		public static implicit operator bool (Object o) => o is not null && o.alive;

		internal Object Copy () => (Object)MemberwiseClone ();

		/// <summary>Clones a GameObject with its children and components into the scene.</summary>
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			GameObject clone = Clone ((GameObject)original, null);
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			foreach (GameObject go in clone.Tree ())
				foreach (MonoBehaviour script in go.Scripts ())
					Engine.Call (script, "Awake");
			return clone;
		}

		static GameObject Clone (GameObject original, Transform parent) {
			GameObject go = new GameObject (parent == null ? original.name + "(Clone)" : original.name);
			go.tag = original.tag;
			go.SetActive (original.activeSelf);
			go.transform.parent = parent;
			go.transform.localPosition = original.transform.localPosition;
			go.transform.rotation = original.transform.rotation;
			foreach (Component c in original.components.Skip (1)) {
				// A shallow copy: fields that point at objects inside the original still point
				// there, unlike Unity, which redirects them to the matching clones.
				Component copy = (Component)c.Copy ();
				copy.gameObject = go;
				go.components.Add (copy);
			}
			foreach (Transform child in original.transform.children)
				Clone (child.gameObject, go.transform);
			return go;
		}

		/// <summary>Takes a GameObject and its children out of the scene.</summary>
		public static void Destroy (Object obj) {
			// Marks the objects at once and takes only a GameObject, unlike Unity, which also
			// destroys components and waits until the frame's end.
			foreach (GameObject go in ((GameObject)obj).Tree ())
				go.destroyed = true;
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		internal bool destroyed, asset;
		internal readonly List<Component> components = new List<Component> ();

		public GameObject (string name) {
			this.name = name;
			components.Add (new Transform { gameObject = this });
			Engine.objects.Add (this);
		}

		public Transform transform => (Transform)components [0];
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		internal override bool alive => !destroyed;
		internal bool inScene => !destroyed && !transform.root.gameObject.asset;

		public void SetActive (bool value) {
			// Sends no OnEnable or OnDisable, unlike Unity.
			activeSelf = value;
		}

		public T AddComponent<T> () where T : Component, new() {
			T c = new T { gameObject = this };
			components.Add (c);
			if (c is MonoBehaviour && inScene)
				Engine.Call (c, "Awake");
			return c;
		}

		public T GetComponent<T> () where T : Component => components.OfType<T> ().FirstOrDefault ();

		/// <summary>Calls the named method, public or private, on each script of this object.</summary>
		public void SendMessage (string methodName, object value = null) {
			bool received = false;
			foreach (MonoBehaviour script in Scripts ().ToList ())
				received |= Engine.Call (script, methodName, value);
			if (!received)
				Debug.LogError ("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find (string name) => Engine.Live ().FirstOrDefault (g => g.name == name);

		public static GameObject[] FindGameObjectsWithTag (string tag) => Engine.Live ().Where (g => g.tag == tag).ToArray ();

		internal IEnumerable<GameObject> Tree () => new [] { this }.Concat (transform.children.SelectMany (c => c.gameObject.Tree ()));

		internal IEnumerable<MonoBehaviour> Scripts () => components.OfType<MonoBehaviour> ();
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		internal override bool alive => gameObject.alive;

		public T GetComponent<T> () where T : Component => gameObject.GetComponent<T> ();
	}

	public class MonoBehaviour : Component {
		internal bool started;

		public void Invoke (string methodName, float time) {
			InvokeRepeating (methodName, time, 0);
		}

		public void InvokeRepeating (string methodName, float time, float repeatRate) {
			Engine.invokes.Add (new Engine.Pending { target = this, method = methodName, due = Time.time + time, rate = repeatRate });
		}
	}

	/// <summary>A child keeps its offset from its parent. There is no rotation of positions.</summary>
	public class Transform : Component {
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform> ();
		internal Vector3 localPosition;
		public Quaternion rotation;

		public Vector3 position {
			get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
			set => localPosition = parentTransform == null ? value : value - parentTransform.position;
		}

		public Transform parent {
			get => parentTransform;
			set {
				Vector3 world = position;
				parentTransform?.children.Remove (this);
				parentTransform = value;
				value?.children.Add (this);
				position = world;
			}
		}

		internal Transform root => parentTransform == null ? this : parentTransform.root;

		public void Translate (Vector3 translation) {
			position += translation;
		}

		public Transform FindChild (string name) => children.FirstOrDefault (c => c.gameObject.name == name);
	}

	/// <summary>The host's side of the engine: prefabs, the frame step and a fresh scene.</summary>
	public static class Engine {
		internal class Pending {
			public MonoBehaviour target;
			public string method;
			public float due, rate;
		}

		internal static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly List<Pending> invokes = new List<Pending> ();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)> ();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo> ();

		/// <summary>Empties the scene and the clock, for a new launch in the same process.</summary>
		public static void Reset () {
			objects.ForEach (g => g.destroyed = true);
			objects.Clear ();
			invokes.Clear ();
			touching.Clear ();
			Time.time = 0;
			Application.quitting = false;
		}

		/// <summary>Makes a root object an asset: its scripts don't run, and Find, tags and physics don't see it.</summary>
		public static void Prefab (GameObject go) {
			go.asset = true;
		}

		/// <summary>Every object of the scene, active or not.</summary>
		public static List<GameObject> Scene () => objects.Where (g => g.inScene).ToList ();

		internal static List<GameObject> Live () => objects.Where (g => g.inScene && g.activeInHierarchy).ToList ();

		static List<T> Live<T> () => Live ().SelectMany (g => g.components.OfType<T> ()).ToList ();

		internal static bool Call (Component target, string name, object arg = null) {
			(Type, string) key = (target.GetType (), name);
			if (!methods.TryGetValue (key, out MethodInfo m))
				methods [key] = m = key.Item1.GetMethod (name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null)
				return false;
			m.Invoke (target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters ().Length == 0 ? null : new [] { arg }, null);
			return true;
		}

		/// <summary>One frame: Start, physics and triggers, Update, the Invokes that fall due, the animation queues.</summary>
		public static void Step (float deltaTime) {
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			objects.RemoveAll (g => g.destroyed);
			foreach (MonoBehaviour script in Live<MonoBehaviour> ())
				if (!script.started) {
					script.started = true;
					Call (script, "Start");
				}
			Physics ();
			foreach (MonoBehaviour script in Live<MonoBehaviour> ())
				if (script.started && script && script.gameObject.activeInHierarchy)
					Call (script, "Update");
			foreach (Pending p in invokes.Where (p => p.due <= Time.time + 0.0001f).ToList ()) {
				if (p.rate > 0)
					p.due += p.rate;
				else
					invokes.Remove (p);
				if (p.target)
					Call (p.target, p.method);
			}
			invokes.RemoveAll (p => !p.target);
			Scene ().SelectMany (g => g.components.OfType<Animation> ()).ToList ().ForEach (a => a.Step ());
			Input.EndFrame ();
		}

		static bool Overlap (Vector3 p, Vector3 s, Vector3 q, Vector3 r, bool withY) =>
			Math.Abs (p.x - q.x) * 2 < s.x + r.x && Math.Abs (p.z - q.z) * 2 < s.z + r.z && (!withY || Math.Abs (p.y - q.y) * 2 < s.y + r.y);

		/// <summary>Gravity and velocity move each body; a solid box stops a body falling onto it; triggers fire on first overlap.</summary>
		static void Physics () {
			List<Collider> boxes = Live<Collider> ();
			foreach (Rigidbody body in Live<Rigidbody> ()) {
				if (body.useGravity)
					body.velocity.y -= 9.81f * Time.deltaTime;
				Collider box = body.GetComponent<Collider> ();
				Vector3 from = body.transform.position, to = from + body.velocity * Time.deltaTime;
				foreach (Collider solid in boxes) {
					// Only falling bodies land on tops of solid boxes; rising or sideways motion
					// passes through, unlike Unity's physics, which blocks from every side.
					if (box == null || solid.isTrigger || solid == box || body.velocity.y > 0)
						continue;
					float top = solid.transform.position.y + solid.size.y / 2, half = box.size.y / 2;
					if (from.y - half >= top - 0.001f && to.y - half < top && Overlap (to, box.size, solid.transform.position, solid.size, false)) {
						to.y = top + half;
						body.velocity.y = 0;
					}
				}
				body.transform.position = to;
			}
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)> ();
			foreach (Collider box in boxes.Where (b => !b.isTrigger && b.GetComponent<Rigidbody> () != null))
				foreach (Collider trigger in boxes.Where (b => b.isTrigger && Overlap (box.transform.position, box.size, b.transform.position, b.size, true))) {
					now.Add ((box, trigger));
					if (touching.Contains ((box, trigger)))
						continue;
					foreach (MonoBehaviour script in trigger.gameObject.Scripts ().ToList ())
						Call (script, "OnTriggerEnter", box);
					foreach (MonoBehaviour script in box.gameObject.Scripts ().ToList ())
						Call (script, "OnTriggerEnter", trigger);
				}
			touching = now;
		}
	}
}
