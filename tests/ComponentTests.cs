/*
 * Unit tests that each build one component on a hand-made object and step the shared engine to
 * check its behaviour frame by frame. Every test relies on the Frames base class, which resets the
 * engine, seeds the random generator and supplies Run and Make. Objects come from Make inactive,
 * so fields are set after AddComponent and before SetActive(true) starts the component. Most
 * checks turn a stated number of simulated seconds into frames and compare positions, alphas,
 * scales or flags against values worked out from the fields the test set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ComponentTests : Frames {
	/// <summary>
	/// The camera sits 10 units behind the origin on z, so the screen-space tests measure a target
	/// at the origin from a depth of 10.
	/// </summary>
	static Camera MakeCamera () {
		var go = Make ("Camera");
		go.transform.position = new Vector3 (0, 0, -10);
		var camera = go.AddComponent<Camera> ();
		go.SetActive (true);
		return camera;
	}

	[Fact]
	public void ShopperControllerRepathsItsAgentToAMovingTarget () {
		var target = Make ("Target");
		target.transform.position = new Vector3 (3, 0, 0);
		var shopper = Make ("Shopper");
		shopper.AddComponent<NavMeshAgent> ();
		// The agent is created before the controller, so the controller finds its NavMeshAgent
		// already on the object when the object is activated.
		shopper.AddComponent<ShopperController> ().target = target.transform;
		shopper.SetActive (true);
		Run (2f);
		Assert.True (Vector3.Distance (shopper.transform.position, target.transform.position) < 0.1f);
		// The target is moved only after the first arrival, so the second wait checks that the
		// agent picks up a new path and does not stop at its first goal.
		target.transform.position = new Vector3 (3, 0, 3);
		Run (2f);
		Assert.True (Vector3.Distance (shopper.transform.position, target.transform.position) < 0.1f);
	}

	[Fact]
	public void WorldFollowCameraFollowsItsTargetAndZoomsByTheWheelWithinItsClamp () {
		var follow = MakeCamera ().gameObject.AddComponent<WorldFollowCamera> ();
		follow.target = Make ("Target").transform;
		follow.SetFollowVector (new Vector3 (0, 10, 0));
		Run (5f);
		// With a follow vector of height 10, the camera is expected to settle at a height of about
		// 7.5 after five seconds.
		Assert.Equal (7.5f, follow.transform.position.y, 1);
		Input.SetAxis ("Mouse ScrollWheel", 0.25f);
		Engine.Step (Program.frameTime);
		// One frame with a wheel value of 0.25 moves the scale to 0.75.
		Assert.Equal (0.75f, follow.scale, 3);
		Input.SetAxis ("Mouse ScrollWheel", 1f);
		Engine.Step (Program.frameTime);
		// A full wheel step would push the scale lower, but it stops at 0.5, its lower clamp.
		Assert.Equal (0.5f, follow.scale);
		Input.SetAxis ("Mouse ScrollWheel", 0f);
		Run (5f);
		// 3.75 is half of the earlier 7.5, so the settled height scales with the clamped 0.5.
		Assert.Equal (3.75f, follow.transform.position.y, 1);
		Input.SetAxis ("Mouse ScrollWheel", -5f);
		Engine.Step (Program.frameTime);
		// A wheel value of -5 overshoots, and the scale stops at its upper clamp of 2.
		Assert.Equal (2f, follow.scale);
	}

	[Fact]
	public void ShakesAddUpAndDecay () {
		var camera = MakeCamera ();
		var shake = camera.gameObject.AddComponent<ScreenShake> ();
		shake.Shake (0.006f);
		Engine.Step (Program.frameTime);
		// A single 0.006 shake leaves the field of view at exactly 60 after one frame.
		Assert.Equal (60f, camera.fieldOfView);
		shake.Shake (0.006f);
		shake.Shake (0.006f);
		Engine.Step (Program.frameTime);
		// Three shakes together do move the field of view, but only within 0.02 of 60.
		Assert.NotEqual (60f, camera.fieldOfView);
		Assert.InRange (camera.fieldOfView, 59.98f, 60.02f);
		Run (5f);
		var settled = camera.fieldOfView;
		Run (1f);
		// Once the shake has decayed, a further second of frames must leave the field of view
		// unchanged.
		Assert.Equal (settled, camera.fieldOfView);
	}

	[Fact]
	public void UIFollowTracksItsTargetDriftsAndGoesWithIt () {
		MakeCamera ();
		var target = Make ("Target");
		target.SetActive (true);
		var label = Make ("Label");
		label.AddComponent<RectTransform> ();
		var follow = label.AddComponent<UIFollow> ();
		follow.target = target.transform;
		follow.pixelVelocity = new Vector3 (0, 30, 0);
		label.SetActive (true);
		Engine.Step (Program.frameTime);
		// The first frame places the label at the target's screen point, and its z of 10 is the
		// target's distance from the camera. The vectors are compared as strings, so float noise
		// below the printed precision does not fail the check.
		Assert.Equal (new Vector3 (640, 360, 10).ToString (), label.transform.position.ToString ());
		Run (1f);
		// A pixel velocity of 30 upward for one second takes y from 360 to 390.
		Assert.Equal (390f, label.transform.position.y, 0);
		Object.Destroy (target);
		Run (0.1f);
		// The label is destroyed along with its target, and Unity's overloaded equality makes a
		// destroyed object compare equal to null.
		Assert.True (label == null);
	}

	[Fact]
	public void FadeWaitsFadesInStaysFadesOutAndPlaysAgainOnRestartOrEnable () {
		var panel = Make ("Panel");
		var fade = panel.AddComponent<SimpleFadeInOut> ();
		fade.initialDelay = 1f;
		fade.fadeInDuration = 0.5f;
		fade.stayDuration = 1f;
		fade.fadeOutDuration = 0.5f;
		var text = panel.AddComponent<Text> ();
		panel.SetActive (true);
		// Alpha is already 0 on activation, before any frame is stepped.
		Assert.Equal (0f, text.canvasRenderer.GetAlpha ());
		Run (1.1f);
		Assert.Equal (1f, text.canvasRenderer.GetAlpha ());
		Run (1.5f);
		Assert.Equal (0f, text.canvasRenderer.GetAlpha ());
		Assert.True (panel.activeSelf);
		Run (0.6f);
		// The timings add up to 1 + 0.5 + 1 + 0.5 = 3 seconds. At 2.6 seconds the panel is still
		// active, and by 3.2 seconds it has been deactivated.
		Assert.False (panel.activeSelf);
		panel.SetActive (true);
		Run (2f);
		// Restart starts the timeline again at the 2-second mark. After 2.5 seconds the 3-second
		// sequence is still running, and by 3.2 seconds it has ended.
		fade.Restart ();
		Run (2.5f);
		Assert.True (panel.activeSelf);
		Run (0.7f);
		Assert.False (panel.activeSelf);
	}

	[Fact]
	public void SinusoidalWanderSwingsItsFloatOnceAPeriod () {
		var go = Make ();
		var animator = go.AddComponent<Animator> ();
		var wander = go.AddComponent<SinusoidalWander> ();
		wander.minValue = 1f;
		wander.maxValue = 3f;
		go.SetActive (true);
		Run (0.5f);
		// The animator's "breath" float reaches its maximum of 3 at half a second.
		Assert.Equal (3f, animator.GetFloat ("breath"), 2);
		Run (1f);
		// A second later, at 1.5 seconds, it is at its minimum of 1.
		Assert.Equal (1f, animator.GetFloat ("breath"), 2);
	}

	[Fact]
	public void RandomSizerScalesUniformlyWithinItsRange () {
		var go = Make ();
		go.transform.localScale = new Vector3 (2, 2, 2);
		var sizer = go.AddComponent<RandomSizer> ();
		sizer.minSize = 1.5f;
		sizer.maxSize = 2f;
		go.SetActive (true);
		Engine.Step (Program.frameTime);
		// The starting scale of 2, multiplied by a size between 1.5 and 2, gives an x between 3
		// and 4.
		Assert.InRange (go.transform.localScale.x, 3f, 4f);
		// Equal x and z show that one random factor is applied to all axes.
		Assert.Equal (go.transform.localScale.x, go.transform.localScale.z);
	}

	[Fact]
	public void MaterialPickersOfATypeAvoidEachOthersRecentPicks () {
		var materials = Enumerable.Range (0, 10).Select (i => new Material ()).ToArray ();
		var picks = new List<Material> ();
		for (int i = 0; i < 20; i++) {
			var go = Make ();
			var renderer = go.AddComponent<MeshRenderer> ();
			var picker = go.AddComponent<RandomMaterialPicker> ();
			picker.choice = materials;
			picker.choiceType = "test";
			picker.nonRepeatInterval = 4;
			go.SetActive (true);
			// Each picker is activated and stepped before the next is made, so the picks happen in
			// a set order, and all of them share the choice type "test".
			Engine.Step (Program.frameTime);
			picks.Add (renderer.sharedMaterial);
		}
		Assert.All (picks, m => Assert.Contains (m, materials));
		for (int i = 3; i < picks.Count; i++)
			Assert.DoesNotContain (picks [i], picks.GetRange (i - 3, 3));
	}

	[Fact]
	public void ShelfTogglesMountAndClearOnceEach () {
		var fill = Make ("Fill").AddComponent<MeshRenderer> ();
		var material = new Material ();
		var shelf = Make ("Shelf").AddComponent<ShellMountAll> ();
		var mounts = new List<ShelfMount> ();
		for (int i = 0; i < 2; i++) {
			var mount = Make ("Mount").AddComponent<ShelfMount> ();
			mount.fillPrefabs = new[] { fill };
			mount.fillMaterials = new[] { material };
			mount.transform.SetParent (shelf.transform);
			mount.gameObject.SetActive (true);
			mounts.Add (mount);
		}
		shelf.gameObject.SetActive (true);
		mounts [0].shouldExecute = true;
		Run (0.1f);
		// The execute flag is reset after one mount, and exactly one fill child is created, with
		// the configured material.
		Assert.False (mounts [0].shouldExecute);
		Assert.Equal (1, mounts [0].transform.childCount);
		Assert.Same (material, mounts [0].transform.GetChild (0).GetComponent<MeshRenderer> ().sharedMaterial);
		mounts [0].shouldClear = true;
		Engine.Step (Program.frameTime);
		// Clearing takes effect within a single frame.
		Assert.Equal (0, mounts [0].transform.childCount);
		shelf.clearAndMount = true;
		Run (0.1f);
		// clearAndMount on the shelf mounts every child mount, and each ends up with exactly one
		// fill.
		Assert.All (mounts, m => Assert.Equal (1, m.transform.childCount));
		shelf.clear = true;
		Engine.Step (Program.frameTime);
		Assert.All (mounts, m => Assert.Equal (0, m.transform.childCount));
		// clear empties every mount and then resets itself.
		Assert.False (shelf.clear);
	}

	[Fact]
	public void WebLocationCheckerRedirectsOnlyPagesOffItsDomains () {
		foreach (var page in new[] { "https://elsewhere.example/play", "https://shop.example/play" }) {
			Application.absoluteURL = page;
			Application.openedURL = null;
			var checker = Make ().AddComponent<WebLocationChecker> ();
			checker.domainMustContain = new[] { "shop.example", "cdn.example" };
			checker.redirectURL = "https://shop.example/";
			// Activation alone runs the check, with no frame stepped. Only the page whose host is
			// outside both listed domains opens the redirect URL.
			checker.gameObject.SetActive (true);
			Assert.Equal (page.Contains ("elsewhere") ? "https://shop.example/" : null, Application.openedURL);
		}
		// The URL is a static shared by all tests, so it is reset for the tests that run after
		// this one.
		Application.absoluteURL = "";
	}
}
