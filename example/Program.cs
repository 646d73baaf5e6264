// The game's start. It plays the engine's part: builds the scenes in code with the values an
// inspector would hold, steps frames of 1/30 s, feeds the input given on the command line and prints
// what the screen would show. Usage: dotnet run --project example -- SECONDS [T:KEY | T:AXIS=V ...]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Program {
	/// <summary>
	/// One engine step is 1/30 s, so each second of run time covers 30 frames.
	/// </summary>
	public const float frameTime = 1f / 30f;
	/// <summary>
	/// These are the only axis names accepted on the command line; any other name before '=' makes
	/// the argument invalid.
	/// </summary>
	static readonly string[] axisNames = { "Horizontal", "Vertical", "Mouse ScrollWheel" };
	/// <summary>
	/// These are set per scene by Build; spawner stays null on the title scene, and Report uses
	/// that to print nothing there.
	/// </summary>
	public static ShopperSpawner spawner;
	public static Transform canvas;
	public static Text gameOverText;
	static WorldFollowCamera followCamera;
	static List<GameObject> toActivate;
	/// <summary>
	/// Holds the value last reported under each key, so that Show prints only changes.
	/// </summary>
	static Dictionary<object, string> shown;

	static int Main (string[] args) {
		float seconds = 0;
		var inputs = new List<KeyValuePair<float, string>> ();
		for (int i = 0; i < args.Length; i++) {
			var arg = args [i];
			var parts = arg.Split (new[] { ':' }, 2);
			var what = parts.Length == 2 ? parts [1].Split ('=') : null;
			float time = 0, value;
			KeyCode key;
			// The first argument must be a positive number of seconds. Each later one needs a time
			// before the first ':', then either AXIS=V with a known axis and a number, or a
			// KeyCode name. For example, "1.5:Horizontal=-1" gives time 1.5 and what =
			// {"Horizontal", "-1"}, and "2:R" gives key R. IsDefined rejects numeric strings such
			// as "7", which TryParse would accept.
			bool good = i == 0 ? Number (arg, out seconds) && seconds > 0 : what != null && Number (parts [0], out time)
				&& (what.Length == 2 ? axisNames.Contains (what [0]) && Number (what [1], out value)
				: Enum.TryParse (what [0], out key) && Enum.IsDefined (typeof(KeyCode), key));
			if (!good) {
				Console.Error.WriteLine ("Bad argument: " + arg + " (usage: SECONDS [T:KEY | T:AXIS=V ...])");
				return 2;
			}
			if (i > 0)
				inputs.Add (new KeyValuePair<float, string> (time, parts [1]));
		}
		// This catches an empty command line, where the loop never runs and seconds stays 0.
		if (seconds <= 0) {
			Console.Error.WriteLine ("Usage: SECONDS [T:KEY | T:AXIS=V ...]");
			return 2;
		}
		// A fixed seed makes every run with the same arguments print the same lines.
		UnityEngine.Random.InitState (1);
		Debug.output = Print;
		Application.sceneLoader = Build;
		// This only marks the level as pending. Build runs at the end of the first Step, so the
		// title appears at time 0.03, not 0.
		Application.LoadLevel ("title");
		// OrderBy is stable, so inputs given for the same time keep their command-line order.
		inputs = inputs.OrderBy (i => i.Key).ToList ();
		// The half-frame margin makes the frame count round to seconds*30. With seconds = 1, the
		// loop steps while k/30 + 1/60 < 1, which gives k = 0..29 and 30 frames.
		for (int next = 0; Time.time + frameTime / 2f < seconds;) {
			// An input at T is fed before the step whose new time is nearest T. For T = 1.0 at t =
			// 0.9667, 1.0 < 1.0167, so the key is down in the frame at 1.00. Axis values stay
			// until set again.
			for (; next < inputs.Count && inputs [next].Key < Time.time + frameTime * 1.5f; next++)
				Feed (inputs [next].Value);
			Engine.Step (frameTime);
			Report ();
		}
		return 0;
	}

	static bool Number (string s, out float value) {
		return float.TryParse (s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
	}

	public static void Feed (string input) {
		var what = input.Split ('=');
		if (what.Length == 2)
			Input.SetAxis (what [0], float.Parse (what [1], CultureInfo.InvariantCulture));
		else
			Input.PressKey ((KeyCode)Enum.Parse (typeof(KeyCode), input));
	}

	static void Print (string line) {
		// Newlines are replaced so that each message prints as one line, prefixed by the time to
		// two decimals.
		Console.WriteLine (Time.time.ToString ("F2", CultureInfo.InvariantCulture) + "  " + line.Replace ("\n", " / "));
	}

	/// <summary>
	/// The engine calls this after it has destroyed every object. Every object is made inactive
	/// first and activated only at the end, so Awake and OnEnable see fully set fields, in the
	/// order the objects were made.
	/// </summary>
	public static void Build (string scene) {
		Print ("scene loaded: " + scene);
		toActivate = new List<GameObject> ();
		shown = new Dictionary<object, string> ();
		spawner = null;
		var camera = Make ("Main Camera", new Vector3 (0, 15, -7.5f));
		camera.transform.LookAt (Vector3.zero);
		camera.AddComponent<Camera> ();
		// Any scene name other than "title" builds the playing field.
		if (scene == "title")
			Make ("Title Screen", Vector3.zero).AddComponent<TitleScreenController> ();
		else
			BuildMain (camera);
		foreach (var go in toActivate)
			go.SetActive (true);
	}

	static void BuildMain (GameObject camera) {
		followCamera = camera.AddComponent<WorldFollowCamera> ();
		followCamera.codeZoom = 1f;
		camera.AddComponent<ScreenShake> ();

		// The player stands in the middle, facing a side edge, so that walking leaves the shoppers' path.
		var player = Make ("Player", Vector3.zero);
		player.transform.LookAt (new Vector3 (1, 0, 0));
		player.AddComponent<PlayerController> ();
		player.AddComponent<CharacterMovementAgent> ().speed = 3f;
		// A shopper's default collider radius is 0.5, so it counts as inside the player's zone
		// while the centres are less than 3.5 apart.
		var zone = player.AddComponent<Collider> ();
		zone.isTrigger = true;
		zone.radius = 3f;
		player.AddComponent<PatienceDrainerZone> ().drainRate = 80f;
		followCamera.target = player.transform;

		// The two crossing triggers sit at z = 5 and z = -5, each 2 in radius.
		for (int i = 0; i < 2; i++) {
			var trigger = Make ("Crossing Trigger " + i, new Vector3 (0, 0, i == 0 ? 5 : -5));
			var area = trigger.AddComponent<Collider> ();
			area.isTrigger = true;
			area.radius = 2f;
			trigger.AddComponent<CrossingTrigger> ().triggerId = i;
		}

		var canvasObject = Make ("Canvas", Vector3.zero, null, true, true);
		canvasObject.AddComponent<MainCanvas> ();
		canvas = canvasObject.transform;
		// The bubble is kept inactive and off the canvas, so Report never lists it. Copies made by
		// MainCanvas.DisplayText go under the canvas.
		var bubble = Make ("Give-up Bubble", Vector3.zero, null, false, true);
		var bubbleText = bubble.AddComponent<Text> ();
		bubble.AddComponent<UIFollow> ().pixelVelocity = new Vector3 (0, 20, 0);

		// The shopper, like the invisible target, stays inactive as a template for copies.
		var shopper = Make ("Shopper", Vector3.zero, null, false);
		shopper.AddComponent<Animator> ();
		shopper.AddComponent<Collider> ();
		shopper.AddComponent<NavMeshAgent> ();
		shopper.AddComponent<CharacterMovementAgent> ();
		var ai = shopper.AddComponent<ShopperAI> ();
		ai.giveUpMessages = new[] { "This is taking forever!", "Forget it.", "I'll shop online.", "Not worth it.", "I give up!", "Later, maybe.",
			"Too crowded.", "I'm going home.", "Never mind.", "Where's the exit?", "Not today.", "I've had enough." };
		ai.textBubblePrefab = bubbleText;
		ai.invisTargetPrefab = Make ("Invisible Target", Vector3.zero, null, false).transform;
		shopper.AddComponent<RandomSizer> ();
		shopper.AddComponent<MeshRenderer> ();
		shopper.AddComponent<RandomMaterialPicker> ().choice = new[] { "Red", "Green", "Blue", "Yellow", "White" }.Select (n => new Material { name = n }).ToArray ();
		shopper.AddComponent<SinusoidalWander> ();

		var wavePanel = Make ("Wave Panel", Vector3.zero, canvas, false, true);
		var fade = wavePanel.AddComponent<SimpleFadeInOut> ();
		fade.fadeInDuration = 0.5f;
		fade.stayDuration = 3f;
		fade.fadeOutDuration = 0.5f;
		var victoryPanel = Make ("Victory Panel", Vector3.zero, canvas, false, true);
		Label ("Victory", victoryPanel.transform, "VICTORY! The last wave is over.");
		gameOverText = Label ("Game Over", canvas, "");

		var spawnerObject = Make ("Shopper Spawner", Vector3.zero);
		spawner = spawnerObject.AddComponent<ShopperSpawner> ();
		spawner.eTop = Make ("eTop", new Vector3 (0, 0, 10)).transform;
		spawner.eBottom = Make ("eBottom", new Vector3 (0, 0, -10)).transform;
		spawner.eLeft = Make ("eLeft", new Vector3 (-10, 0, 0)).transform;
		spawner.eRight = Make ("eRight", new Vector3 (10, 0, 0)).transform;
		spawner.shopperPrefab = ai;
		// Index 0 is a bare definition, so the named waves sit at 1 to 5. That makes levels[3]
		// "Clearance Sale", the wave whose listener calls EnableSmite.
		spawner.levels = new List<LevelDefinition> { new LevelDefinition (),
			Level ("Opening Day", "A few shoppers drift in.\nStand in their way.", 2f, 120f),
			Level ("Lunch Rush", "They come in pairs now.", 2.5f, 130f),
			Level ("Clearance Sale", "Smite is yours.", 3f, 140f),
			Level ("Holiday Crowd", "From every side.", 3.5f, 150f),
			Level ("Closing Time", "The last and fastest wave.", 4f, 160f) };
		spawner.levels [3].events.AddListener (spawner.EnableSmite);
		spawner.randomSteps = new List<SpawnStep> { Step (spawner.eLeft, spawner.eRight), Step (spawner.eRight, spawner.eLeft), Step (spawner.eTop, spawner.eLeft) };
		spawner.randomSpawnInterval = 10f;
		spawner.wavePanel = (RectTransform)wavePanel.transform;
		spawner.waveTitleText = Label ("Wave Title", wavePanel.transform, "");
		spawner.waveBlurbText = Label ("Wave Blurb", wavePanel.transform, "");
		spawner.waveLabel = Label ("Wave Label", wavePanel.transform, "");
		spawner.scoreLabel = Label ("Score", canvas, "0");
		spawner.victoryPanel = (RectTransform)victoryPanel.transform;
		spawner.victoryEvent = new UnityEvent ();
		spawner.victoryEvent.AddListener (spawner.ResetWorldFollowCameraToPlayer);
		// Each DelayedEvent is made inactive. Its timer starts in OnEnable, so each fires its
		// delay in seconds after it is activated.
		spawner.gameOverEvents = new[] {
			Delayed (3f, () => gameOverText.text = "GAME OVER - press R to return to the title"),
			Delayed (5f, spawner.FadeCameraToOutPosition) };
		spawner.inGameMusic = Make ("In-game Music", Vector3.zero).AddComponent<AudioSource> ();
		spawner.gameOverMusic = Make ("Game-over Music", Vector3.zero, null, false).AddComponent<AudioSource> ();
	}

	/// <summary>
	/// The object starts inactive, so components added while building do not wake. Only objects
	/// made with active set are switched on by Build.
	/// </summary>
	static GameObject Make (string name, Vector3 position, Transform parent = null, bool active = true, bool ui = false) {
		var go = new GameObject (name);
		go.SetActive (false);
		// The RectTransform replaces the Transform, so the position must be set after this step,
		// or it would land on the discarded Transform.
		if (ui)
			go.AddComponent<RectTransform> ();
		go.transform.position = position;
		go.transform.SetParent (parent);
		if (active)
			toActivate.Add (go);
		return go;
	}

	static Text Label (string name, Transform parent, string text) {
		var label = Make (name, Vector3.zero, parent, true, true).AddComponent<Text> ();
		label.text = text;
		return label;
	}

	static LevelDefinition Level (string title, string blurb, float speed, float turnRate) {
		return new LevelDefinition { title = title, blurb = blurb, levelSpeed = speed, levelTurnRate = turnRate, events = new UnityEvent () };
	}

	static SpawnStep Step (Transform source, Transform destination) {
		return new SpawnStep { source = source, destination = destination };
	}

	static DelayedEvent Delayed (float delay, UnityAction call) {
		var ev = Make ("Game-over Event", Vector3.zero, null, false).AddComponent<DelayedEvent> ();
		ev.delay = delay;
		ev.delayedEvent = new UnityEvent ();
		ev.delayedEvent.AddListener (call);
		return ev;
	}

	static void Report () {
		if (spawner == null)
			return;
		// Inactive texts are included but reported as blank, so a hidden label reads as empty.
		foreach (var text in canvas.GetComponentsInChildren<Text> (true))
			Show (text, text.name, text.gameObject.activeInHierarchy ? text.text : "");
		Show ("wave", "Wave Panel", spawner.wavePanel.gameObject.activeSelf ? "shown" : "hidden");
		Show ("victory", "Victory Panel", spawner.victoryPanel.gameObject.activeSelf ? "shown" : "hidden");
		// This counts only active shoppers under the spawner object.
		Show ("shoppers", "shoppers on the floor", spawner.GetComponentsInChildren<ShopperAI> ().Length.ToString ());
		Show ("camera", "camera follows", followCamera.target == null ? "nothing" : followCamera.target.name);
	}

	static void Show (object key, string label, string value) {
		string old;
		// The first value under a key prints unless it is empty. After that, a value prints only
		// when it changes and is not empty. Blanks are still stored, so a label that clears and
		// later shows "0" again is printed again.
		if (shown.TryGetValue (key, out old) ? old != value && value != "" : value != "")
			Print (label + ": " + value);
		shown [key] = value;
	}
}
