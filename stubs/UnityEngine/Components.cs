// Stand-in for Unity's engine, written from this project's calls: the components, UI and events
// that the game uses. Nothing is drawn, played or path-found; colliders are spheres.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Camera : Behaviour {
		const float screenWidth = 1280f, screenHeight = 720f;
		public float fieldOfView = 60f;

		public static Camera main {
			get { return Engine.objects.Where (o => o.activeInHierarchy).Select (o => o.GetComponent<Camera> ()).FirstOrDefault (c => c != null && c.enabled); }
		}

		/// <summary>A pinhole projection onto a 1280 x 720 screen; z is the depth in front of the camera.</summary>
		public Vector3 WorldToScreenPoint (Vector3 position) {
			var p = Quaternion.Inverse (transform.rotation) * (position - transform.position);
			float focal = screenHeight / 2f / (float)Math.Tan (fieldOfView * Mathf.Deg2Rad / 2f);
			return new Vector3 (screenWidth / 2f + p.x * focal / p.z, screenHeight / 2f + p.y * focal / p.z, p.z);
		}
	}

	public class Collider : Component {
		public bool isTrigger;
		/// <summary>Every collider is a sphere of this radius.</summary>
		public float radius = 0.5f;
	}

	public class Material : Object {
	}

	public class Renderer : Component {
		public Material sharedMaterial;
	}

	public class MeshRenderer : Renderer {
	}

	public class Animator : Behaviour {
		public float speed = 1f;
		Dictionary<string, float> floats = new Dictionary<string, float> ();

		public void SetFloat (string name, float value) { floats [name] = value; }
		public float GetFloat (string name) { return floats.ContainsKey (name) ? floats [name] : 0f; }

		internal override Component Copy () {
			var a = (Animator)base.Copy ();
			a.floats = new Dictionary<string, float> (floats);
			return a;
		}
	}

	public class AudioSource : Behaviour {
		public float volume = 1f;
	}

	public class ParticleSystem : Component {
	}

	/// <summary>No navigation mesh: once given a destination, it walks its object straight there.</summary>
	public class NavMeshAgent : Behaviour {
		public float speed = 3.5f;
		public float angularSpeed = 120f;
		bool hasDestination;
		Vector3 destination;

		public void SetDestination (Vector3 target) {
			destination = target;
			hasDestination = true;
		}

		void Update () {
			var toTarget = destination - transform.position;
			if (!hasDestination || toTarget.magnitude < 0.01f)
				return;
			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (toTarget), angularSpeed * Time.deltaTime / 180f);
			transform.position += toTarget.normalized * Math.Min (speed * Time.deltaTime, toTarget.magnitude);
		}
	}

	public class CanvasRenderer : Component {
		float alpha = 1f;

		public void SetAlpha (float value) { alpha = value; }
		public float GetAlpha () { return alpha; }
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class MultilineAttribute : Attribute {
	}

	public class SerializeField : Attribute {
	}

	public class ExecuteInEditMode : Attribute {
	}
}

namespace UnityEngine.UI {
	public class Graphic : Behaviour {
		public Color color = new Color (1, 1, 1, 1);

		public CanvasRenderer canvasRenderer {
			get { return GetComponent<CanvasRenderer> () ?? gameObject.AddComponent<CanvasRenderer> (); }
		}

		/// <summary>Nothing is drawn, so the alpha is set at once.</summary>
		public void CrossFadeAlpha (float alpha, float duration, bool ignoreTimeScale) {
			canvasRenderer.SetAlpha (alpha);
		}
	}

	public class Text : Graphic {
		public string text = "";
		public int fontSize = 14;
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction ();

	/// <summary>Listeners stand for what the inspector wires.</summary>
	public class UnityEvent {
		List<UnityAction> listeners = new List<UnityAction> ();

		public void AddListener (UnityAction call) { listeners.Add (call); }

		public void Invoke () {
			foreach (var call in listeners.ToList ())
				call ();
		}
	}
}
