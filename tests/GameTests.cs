/*
 * End-to-end tests that load the game's own scenes and drive them with simulated frames and key
 * presses, checking waves, shoppers, scoring, game over and victory. Frames is the shared base:
 * its constructor resets the engine, seeds the random generator with 1, routes Debug output into
 * log, and records and builds every scene load. Run, StepUntil, Press and Load are the only ways
 * the tests move time forward. Engine, Input and Application are static, so the assembly attribute
 * turns off parallel test runs that would otherwise overlap on that state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene and steps frames as the start does; Load builds the
/// start's own scenes.
/// </summary>
public abstract class Frames {
	/// <summary>
	/// These are per test instance and are fresh for each test, unlike the static engine state that
	/// the constructor resets.
	/// </summary>
	protected List<string> loaded = new List<string> ();
	protected List<string> log = new List<string> ();

	protected Frames () {
		Engine.Reset ();
		// A fixed seed makes random sizes, material picks and random shopper spawns repeat from
		// run to run.
		UnityEngine.Random.InitState (1);
		Debug.output = log.Add;
		Application.sceneLoader = scene => {
			loaded.Add (scene);
			Program.Build (scene);
		};
	}

	protected static void Run (float seconds) {
		// Starting half a frame in rounds the frame count to the nearest whole number and guards
		// against float drift. With a frame time of 0.1, Run(0.3) steps at t = 0.05, 0.15 and
		// 0.25, which is three frames, and Run(0) steps none.
		for (float t = Program.frameTime / 2f; t < seconds; t += Program.frameTime)
			Engine.Step (Program.frameTime);
	}

	protected static void StepUntil (Func<bool> done) {
		// The condition is checked before each step, so a condition that is already true returns
		// at once. After 3000 frames without it, the test fails.
		for (int frame = 0; !done (); frame++) {
			Assert.True (frame < 3000, "timed out");
			Engine.Step (Program.frameTime);
		}
	}

	protected static void Press (KeyCode key, float thenRun = 0.1f) {
		Input.PressKey (key);
		Run (thenRun);
	}

	protected void Load (string scene) {
		Application.LoadLevel (scene);
		// One step lets the newly built scene start up before the test inspects it.
		Engine.Step (Program.frameTime);
	}

	protected static GameObject Make (string name = "Object") {
		var go = new GameObject (name);
		// Objects start inactive so that fields set after AddComponent are in place before the
		// components start.
		go.SetActive (false);
		return go;
	}

	protected static ShopperAI[] Shoppers () {
		return Program.spawner.GetComponentsInChildren<ShopperAI> ();
	}

	protected static ShopperAI Find (string name) {
		ShopperAI found = null;
		// The loop waits frame by frame until a shopper with this exact name exists under the
		// spawner, and the lambda stores it in found.
		StepUntil (() => (found = Shoppers ().FirstOrDefault (s => s.name == name)) != null);
		return found;
	}
}

public class GameTests : Frames {
	ShopperSpawner spawner { get { return Program.spawner; } }

	[Fact]
	public void TheThirdClickOnTheTitleLoadsMain () {
		Load ("title");
		for (int click = 0; click < 3; click++) {
			Assert.Equal ("title", loaded.Last ());
			// The load is checked before each click, so it is the third click that switches the
			// scene to main.
			Press (KeyCode.Mouse0);
		}
		Assert.Equal ("main", loaded.Last ());
	}

	[Fact]
	public void AWaveShowsItsPanelRunsItsEventsAndSetsItsShoppersSpeed () {
		Load ("main");
		int invoked = 0;
		spawner.levels [1].events.AddListener (() => invoked++);
		Run (2.9f);
		// No wave panel or wave event appears before 2.9 seconds. By 3.2 seconds, wave 1 shows the
		// data of levels[1], and its events have run once.
		Assert.False (spawner.wavePanel.gameObject.activeSelf);
		Assert.Equal (0, invoked);
		Run (0.3f);
		Assert.Equal ("WAVE 1", spawner.waveLabel.text);
		Assert.Equal (spawner.levels [1].title, spawner.waveTitleText.text);
		Assert.Equal (spawner.levels [1].blurb, spawner.waveBlurbText.text);
		Assert.Equal (1f, spawner.waveLabel.canvasRenderer.GetAlpha ());
		Assert.Equal (1, invoked);
		var shopper = Find ("Shopper 3");
		Run (0.1f);
		// A short run after the shopper appears is needed before its movement speed matches the
		// wave's levelSpeed.
		Assert.Equal (spawner.levels [1].levelSpeed, shopper.GetComponent<CharacterMovementAgent> ().speed);
		Run (4.2f);
		// 4.2 seconds later, the label has faded out and the panel is hidden again.
		Assert.Equal (0f, spawner.waveLabel.canvasRenderer.GetAlpha ());
		Assert.False (spawner.wavePanel.gameObject.activeSelf);
	}

	[Fact]
	public void AScriptedShopperStartsOneUnitOffItsSourceAndWalksToItsDestination () {
		Load ("main");
		// The player is moved well away from the origin.
		PlayerController.instance.transform.position = new Vector3 (30, 0, 0);
		var shopper = Find ("Shopper 3");
		// The shopper spawns one unit from eTop, is parented to the spawner, and heads for
		// eBottom.
		Assert.Equal (1f, Vector3.Distance (shopper.transform.position, spawner.eTop.position), 3);
		Assert.Same (spawner.transform, shopper.transform.parent);
		Assert.Same (spawner.eBottom, shopper.destination);
		Run (12f);
		Assert.True (Vector3.Distance (shopper.transform.position, spawner.eBottom.position) < 2f);
	}

	[Fact]
	public void RandomShoppersComeFromRandomStepsEveryHalfToOneAndAHalfIntervals () {
		Load ("main");
		Run (4.9f);
		// By 4.9 seconds there is exactly one random shopper, and its source and destination pair
		// comes from randomSteps.
		var random = Assert.Single (Shoppers (), s => s.random);
		Assert.Equal ("Random Shopper", random.name);
		Assert.Contains (spawner.randomSteps, s => s.source == random.source && s.destination == random.destination);
		Run (10.3f);
		// After another 10.3 seconds, at least one more random shopper has spawned.
		Assert.True (Shoppers ().Count (s => s.random) >= 2);
	}

	[Fact]
	public void SlashStartsTheNextWaveNowAndSendsScriptedShoppersHome () {
		Load ("main");
		var scripted = Find ("Shopper 3");
		var random = Shoppers ().Single (s => s.random);
		Press (KeyCode.Slash);
		Assert.Equal ("WAVE 2", spawner.waveLabel.text);
		// Slash jumps to wave 2 and makes scripted shoppers lose patience, but random ones keep
		// going.
		Assert.True (scripted.lostPatience);
		Assert.False (random.lostPatience);
	}

	[Fact]
	public void AShopperInTheZoneGivesUpOnceScoresAndRunsHome () {
		// previousSayings is static, so it is cleared before the scene loads, keeping earlier
		// tests from affecting which give-up message is chosen.
		ShopperAI.previousSayings.Clear ();
		Load ("main");
		var shopper = Find ("Shopper 3");
		StepUntil (() => shopper.lostPatience);
		var bubble = Program.canvas.GetComponentsInChildren<UIFollow> ().Single (f => f.target == shopper.transform);
		Assert.Contains (bubble.GetComponent<Text> ().text, shopper.giveUpMessages);
		// The score is 5000 for each shopper that has given up.
		var score = (5000 * Shoppers ().Count (s => s.lostPatience)).ToString ();
		Assert.Equal (score, spawner.scoreLabel.text);
		// A shopper that gives up moves at twice the wave's levelSpeed.
		Assert.Equal (2f * spawner.levels [1].levelSpeed, shopper.GetComponent<CharacterMovementAgent> ().speed);
		shopper.LosePatienceNow ();
		// Calling LosePatienceNow again adds no further score.
		Assert.Equal (score, spawner.scoreLabel.text);
		var distance = Vector3.Distance (shopper.transform.position, spawner.eTop.position);
		Run (1f);
		// Within one second, the shopper is more than 2 units closer to eTop, back the way it
		// came.
		Assert.True (Vector3.Distance (shopper.transform.position, spawner.eTop.position) < distance - 2f);
	}

	[Fact]
	public void TheFirstCrossingEndsTheGame () {
		Load ("main");
		var camera = Camera.main.GetComponent<WorldFollowCamera> ();
		PlayerController.instance.transform.position = new Vector3 (30, 0, 0);
		StepUntil (() => spawner.gameOver);
		// Exactly one crossing message is logged, and the camera switches to follow the shopper
		// that crossed.
		Assert.Equal ("Crossing completed for Shopper 3", log.Single ());
		Assert.Equal ("Shopper 3", camera.target.name);
		Run (2.9f);
		// For the first 2.9 seconds the game-over text is still empty while the music changes
		// over. By 3.1 seconds the text shows "GAME OVER".
		Assert.Equal ("", Program.gameOverText.text);
		Assert.True (spawner.inGameMusic.volume < 1f);
		Assert.True (spawner.gameOverMusic.gameObject.activeSelf);
		Run (0.2f);
		Assert.StartsWith ("GAME OVER", Program.gameOverText.text);
		spawner.CompleteCrossing (Find ("Random Shopper"));
		Assert.Equal ("Shopper 3", camera.target.name);
		// A second crossing after game over changes neither the camera nor the log.
		Assert.Single (log);
	}

	[Fact]
	public void AShopperThatGaveUpCannotCross () {
		Load ("main");
		var shopper = Find ("Shopper 3");
		Run (0.1f);
		shopper.LosePatienceNow ();
		foreach (var trigger in new[] { 5, -5 }) {
			// The shopper is placed at z = 5 and then at z = -5, one on each side of the crossing.
			// Neither position completes a crossing once it has given up.
			shopper.transform.position = new Vector3 (0, 0, trigger);
			Engine.Step (Program.frameTime);
		}
		Assert.False (shopper.completed);
		Assert.False (spawner.gameOver);
	}

	[Fact]
	public void RGoesBackToTheTitleOnlyAfterGameOver () {
		Load ("main");
		Press (KeyCode.R);
		Assert.Equal ("main", loaded.Last ());
		spawner.gameOver = true;
		Press (KeyCode.R);
		// R does nothing during play and returns to the title only once gameOver is set.
		Assert.Equal ("title", loaded.Last ());
	}

	[Fact]
	public void TheEndStepWinsAndSlashPastItDoesNothing () {
		Load ("main");
		var camera = Camera.main.GetComponent<WorldFollowCamera> ();
		camera.target = null;
		Run (3.2f);
		// Wave 1 is already showing at 3.2 seconds, so five presses of slash step through waves 2
		// to 6 and reach the final step.
		for (int wave = 2; wave <= 6; wave++)
			Press (KeyCode.Slash);
		Assert.True (spawner.victoryPanel.gameObject.activeSelf);
		// Victory switches the camera back to the player even though the test had cleared its
		// target.
		Assert.Same (PlayerController.instance.transform, camera.target);
		Run (2.1f);
		Assert.True (spawner.gameOverMusic.gameObject.activeSelf);
		var score = spawner.scoreLabel.text;
		Press (KeyCode.Slash);
		Assert.Equal (score, spawner.scoreLabel.text);
		// A slash after victory changes neither the score nor the wave label, which stays at "WAVE
		// 5".
		Assert.Equal ("WAVE 5", spawner.waveLabel.text);
	}

	[Fact]
	public void LevelAndGameOverEventsReachThePlayerAndTheCamera () {
		Load ("main");
		var camera = Camera.main.GetComponent<WorldFollowCamera> ();
		Run (3.2f);
		Press (KeyCode.Slash);
		Assert.False (PlayerController.instance.smiteEnabled);
		Press (KeyCode.Slash);
		// Smite stays disabled during wave 2 and is enabled from wave 3.
		Assert.True (PlayerController.instance.smiteEnabled);
		var shopper = Shoppers ().First ();
		spawner.CompleteCrossing (shopper);
		Assert.Same (shopper.transform, camera.target);
		Run (5.5f);
		// Some time after a crossing, the camera's code zoom has risen above 1.
		Assert.True (camera.codeZoom > 1f);
		spawner.ResetWorldFollowCameraToPlayer ();
		Assert.Same (PlayerController.instance.transform, camera.target);
	}

	[Fact]
	public void ThePlayerWalksByVerticalAndTurnsByHorizontal () {
		Load ("main");
		var player = PlayerController.instance.transform;
		Input.SetAxis ("Vertical", 1f);
		Run (1f);
		// One second of full Vertical input walks the player to x = 3.
		Assert.Equal (3f, player.position.x, 1);
		Input.SetAxis ("Vertical", 0f);
		Input.SetAxis ("Horizontal", 1f);
		Run (0.5f);
		Assert.Equal (-1f, player.forward.z, 1);
		// Half a second of full Horizontal input turns the player to face -z without moving it
		// along x.
		Assert.Equal (3f, player.position.x, 1);
	}

	[Fact]
	public void AShopperIsRemovedAfterNinetySecondsWithItsTarget () {
		Load ("main");
		var shopper = Find ("Shopper 3");
		Run (0.1f);
		var target = shopper.GetComponent<CharacterMovementAgent> ().target;
		// Each shopper's movement target is a separate object named after the shopper.
		Assert.Equal ("Target: Shopper 3", target.name);
		Run (89.5f);
		Assert.True (shopper != null);
		Run (0.5f);
		// Removal happens between 89.6 and 90.1 seconds after the shopper was found, and the
		// target object is destroyed with it.
		Assert.True (shopper == null);
		Assert.True (target == null);
	}
}
