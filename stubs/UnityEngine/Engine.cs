// Stand-in for Unity's engine, written from this project's calls: objects, components, messages,
// coroutines, and the frame step, input and scene loads that the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator == (Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals (a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public static implicit operator bool (Object o) { return o != null; }
		public override bool Equals (object o) { return ReferenceEquals (this, o); }
		public override int GetHashCode () { return base.GetHashCode (); }

		/// <summary>
		/// The copy keeps the original's name and is always made active. Unity instead adds a
		/// (Clone) suffix and leaves a copy of an inactive original inactive.
		/// </summary>
		public static Object Instantiate (Object original) {
			var go = original as GameObject ?? ((Component)original).gameObject;
			var from = new List<Component> ();
			var to = new List<Component> ();
			var copy = Engine.CloneTree (go, from, to);
			copy.activeSelf = false;
			copy.SetActive (true);
			return original is GameObject ? (Object)copy : to [from.IndexOf ((Component)original)];
		}

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			var copy = Instantiate (original);
			var t = copy is GameObject ? ((GameObject)copy).transform : ((Component)copy).transform;
			t.position = position;
			t.rotation = rotation;
			return copy;
		}

		public static void Destroy (Object obj, float t = 0f) {
			Engine.destroyQueue.Add (new KeyValuePair<Object, float> (obj, Time.time + t));
		}

		public static void DestroyImmediate (Object obj) {
			Engine.DestroyNow (obj);
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component> ();
		public Transform transform { get; internal set; }
		public bool activeSelf { get; internal set; }
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public GameObject (string name = "GameObject") {
			this.name = name;
			activeSelf = true;
			AddComponent<Transform> ();
			Engine.objects.Add (this);
		}

		public void SetActive (bool value) {
			bool was = activeInHierarchy;
			activeSelf = value;
			if (activeInHierarchy != was)
				Engine.Activate (this, !was);
		}

		public T AddComponent<T> () where T : Component, new() {
			var c = new T ();
			c.gameObject = this;
			if (c is Transform) {
				components.Remove (transform);
				transform = c as Transform;
			}
			components.Add (c);
			var b = c as Behaviour;
			if (b != null && activeInHierarchy)
				Engine.Wake (b);
			return c;
		}

		public T GetComponent<T> () {
			return components.OfType<T> ().FirstOrDefault ();
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T> () {
			return gameObject.GetComponent<T> ();
		}

		public T[] GetComponentsInChildren<T> (bool includeInactive = false) {
			var found = new List<T> ();
			Engine.Collect (gameObject, includeInactive, found);
			return found.ToArray ();
		}

		/// <summary>
		/// Fields are copied shallowly, so references a copied component holds to objects in the
		/// same hierarchy still point at the originals. Unity redirects such references to the
		/// copies.
		/// </summary>
		internal virtual Component Copy () {
			return (Component)MemberwiseClone ();
		}
	}

	public class Behaviour : Component {
		bool isEnabled = true;
		internal bool awoken, started;

		/// <summary>
		/// Turning a behaviour off sends no OnDisable here, unlike Unity.
		/// </summary>
		public bool enabled {
			get { return isEnabled; }
			set {
				bool was = isEnabled;
				isEnabled = value;
				if (value && !was && awoken && gameObject.activeInHierarchy)
					Engine.Send (this, "OnEnable");
			}
		}

		internal override Component Copy () {
			var b = (Behaviour)base.Copy ();
			b.awoken = b.started = false;
			return b;
		}
	}

	public class MonoBehaviour : Behaviour {
		internal List<Routine> routines = new List<Routine> ();

		public void StartCoroutine (IEnumerator routine) {
			var r = new Routine { body = routine };
			routines.Add (r);
			Advance (r);
		}

		public void StopAllCoroutines () {
			routines.Clear ();
		}

		internal void Advance (Routine r) {
			if (!r.body.MoveNext ()) {
				routines.Remove (r);
				return;
			}
			var wait = r.body.Current as WaitForSeconds;
			r.frame = Engine.frame;
			r.time = Time.time + (wait != null ? wait.seconds : 0f);
		}

		internal override Component Copy () {
			var m = (MonoBehaviour)base.Copy ();
			m.routines = new List<Routine> ();
			return m;
		}
	}

	class Routine {
		public IEnumerator body;
		public int frame;
		public float time;
	}

	public class Transform : Component {
		/// <summary>
		/// Positions and rotations are world values stored per transform, so moving a parent leaves
		/// its children where they are. In Unity, children move with their parent.
		/// </summary>
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3 (1, 1, 1);
		Transform parentTransform;
		internal List<Transform> children = new List<Transform> ();

		public Transform parent { get { return parentTransform; } }
		public int childCount { get { return children.Count; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public void SetParent (Transform newParent) {
			if (parentTransform != null)
				parentTransform.children.Remove (this);
			parentTransform = newParent;
			if (newParent != null)
				newParent.children.Add (this);
		}

		public Transform GetChild (int index) {
			return children [index];
		}

		public void LookAt (Vector3 worldPosition) {
			rotation = Quaternion.LookRotation (worldPosition - position);
		}

		internal override Component Copy () {
			var t = (Transform)base.Copy ();
			t.parentTransform = null;
			t.children = new List<Transform> ();
			return t;
		}
	}

	public class RectTransform : Transform {
		public Vector2 anchoredPosition;
	}

	/// <summary>
	/// The host's side: it steps frames, and tests start from an empty scene with Reset.
	/// </summary>
	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>> ();
		internal static int frame;
		static Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo> ();

		public static void Reset () {
			Clear ();
			Time.time = 0f;
			Application.pendingLevel = null;
			Input.Clear ();
		}

		public static void Step (float deltaTime) {
			frame += 1;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Input.BeginFrame ();
			var live = objects.Where (o => o.activeInHierarchy).SelectMany (o => o.components.OfType<Behaviour> ()).ToList ();
			foreach (var b in live.Where (b => !b.started && Running (b))) {
				b.started = true;
				Send (b, "Start");
			}
			foreach (var b in live.Where (Running))
				Send (b, "Update");
			// Any overlapping pair with at least one trigger gets OnTriggerStay once a frame,
			// after Update. No Rigidbody is needed, and no OnTriggerEnter or OnTriggerExit is
			// sent. Unity needs a Rigidbody on one side and sends these messages on physics steps.
			var colliders = objects.Where (o => o.activeInHierarchy).SelectMany (o => o.components.OfType<Collider> ()).ToList ();
			for (int i = 0; i < colliders.Count; i++) {
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider a = colliders [i], b = colliders [j];
					if ((a.isTrigger || b.isTrigger) && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy
						&& Vector3.Distance (a.transform.position, b.transform.position) < a.radius + b.radius) {
						foreach (var m in a.gameObject.components.OfType<MonoBehaviour> ().ToList ())
							Send (m, "OnTriggerStay", b);
						foreach (var m in b.gameObject.components.OfType<MonoBehaviour> ().ToList ())
							Send (m, "OnTriggerStay", a);
					}
				}
			}
			foreach (var m in live.OfType<MonoBehaviour> ()) {
				foreach (var r in m.routines.ToList ()) {
					if (m.routines.Contains (r) && frame > r.frame && Time.time >= r.time)
						m.Advance (r);
				}
			}
			for (int i = 0; i < destroyQueue.Count; i++) {
				if (destroyQueue [i].Value <= Time.time) {
					var o = destroyQueue [i].Key;
					destroyQueue.RemoveAt (i--);
					DestroyNow (o);
				}
			}
			if (Application.pendingLevel != null) {
				var level = Application.pendingLevel;
				Application.pendingLevel = null;
				Clear ();
				Application.sceneLoader (level);
			}
		}

		static bool Running (Behaviour b) {
			return b.enabled && !b.destroyed && b.gameObject.activeInHierarchy;
		}

		static void Clear () {
			foreach (var go in objects.ToList ())
				DestroyNow (go);
			destroyQueue.Clear ();
		}

		internal static void Send (Behaviour b, string message, params object[] args) {
			MethodInfo method;
			var key = b.GetType ().FullName + "." + message;
			if (!messages.TryGetValue (key, out method))
				messages [key] = method = b.GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try {
				if (method != null)
					method.Invoke (b, args);
			} catch (TargetInvocationException e) {
				Debug.Log (e.InnerException);
			}
		}

		internal static void Wake (Behaviour b) {
			if (!b.awoken) {
				b.awoken = true;
				Send (b, "Awake");
			}
			if (b.enabled)
				Send (b, "OnEnable");
		}

		/// <summary>
		/// Deactivation stops coroutines but sends no OnDisable, unlike Unity.
		/// </summary>
		internal static void Activate (GameObject go, bool active) {
			foreach (var c in go.components.ToList ()) {
				if (active && c is Behaviour)
					Wake ((Behaviour)c);
				else if (!active && c is MonoBehaviour)
					((MonoBehaviour)c).routines.Clear ();
			}
			foreach (var child in go.transform.children.ToList ()) {
				if (child.gameObject.activeSelf)
					Activate (child.gameObject, active);
			}
		}

		internal static void Collect<T> (GameObject go, bool includeInactive, List<T> found) {
			if (!includeInactive && !go.activeInHierarchy)
				return;
			found.AddRange (go.components.OfType<T> ());
			foreach (var child in go.transform.children)
				Collect (child.gameObject, includeInactive, found);
		}

		internal static GameObject CloneTree (GameObject source, List<Component> from, List<Component> to) {
			var copy = new GameObject (source.name);
			copy.components.Clear ();
			foreach (var c in source.components) {
				var clone = c.Copy ();
				clone.gameObject = copy;
				copy.components.Add (clone);
				if (clone is Transform)
					copy.transform = (Transform)clone;
				from.Add (c);
				to.Add (clone);
			}
			foreach (var child in source.transform.children)
				CloneTree (child.gameObject, from, to).transform.SetParent (copy.transform);
			copy.activeSelf = source.activeSelf;
			return copy;
		}

		internal static void DestroyNow (Object o) {
			if (o == null)
				return;
			var go = o as GameObject;
			if (go == null) {
				var c = (Component)o;
				c.gameObject.components.Remove (c);
				Kill (c);
				return;
			}
			foreach (var child in go.transform.children.ToList ())
				DestroyNow (child.gameObject);
			foreach (var c in go.components)
				Kill (c);
			go.transform.SetParent (null);
			go.destroyed = true;
			objects.Remove (go);
		}

		static void Kill (Component c) {
			var b = c as Behaviour;
			if (b != null && b.awoken)
				Send (b, "OnDestroy");
			if (c is MonoBehaviour)
				((MonoBehaviour)c).routines.Clear ();
			c.destroyed = true;
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// timeScale is fixed at 1 and cannot be set, unlike Unity's.
		/// </summary>
		public static float timeScale { get { return 1f; } }
	}

	public static class Input {
		static HashSet<KeyCode> pressed = new HashSet<KeyCode> (), down = new HashSet<KeyCode> ();
		static Dictionary<string, float> axes = new Dictionary<string, float> ();

		public static bool GetKeyDown (KeyCode key) { return down.Contains (key); }
		public static bool GetMouseButtonDown (int button) { return down.Contains (KeyCode.Mouse0 + button); }
		/// <summary>
		/// An axis returns whatever the host last set, with no smoothing or return to zero, unlike
		/// Unity's keyboard axes.
		/// </summary>
		public static float GetAxis (string axisName) {
			float value;
			return axes.TryGetValue (axisName, out value) ? value : 0f;
		}

		/// <summary>The host presses a key for the next frame.</summary>
		public static void PressKey (KeyCode key) { pressed.Add (key); }
		public static void SetAxis (string axisName, float value) { axes [axisName] = value; }

		internal static void BeginFrame () {
			down = pressed;
			pressed = new HashSet<KeyCode> ();
		}

		internal static void Clear () {
			pressed.Clear ();
			down.Clear ();
			axes.Clear ();
		}
	}

	public enum KeyCode { R = 114, Slash = 47, Mouse0 = 323 }

	public static class Application {
		/// <summary>The page's address, set by the host; empty outside a browser.</summary>
		public static string absoluteURL = "";
		public static string openedURL;
		/// <summary>The host's scene builder, handed the name of each level loaded.</summary>
		public static Action<string> sceneLoader;
		internal static string pendingLevel;

		public static void LoadLevel (string name) { pendingLevel = name; }

		/// <summary>
		/// This only records and logs the address, where Unity opens it.
		/// </summary>
		public static void OpenURL (string url) {
			openedURL = url;
			Debug.Log ("OpenURL: " + url);
		}
	}

	public static class Debug {
		public static Action<string> output = Console.WriteLine;

		public static void Log (object message) { output (message == null ? "Null" : message.ToString ()); }
	}
}
