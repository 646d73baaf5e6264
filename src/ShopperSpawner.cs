/*
 * Runs the game's wave script. SpawnStep records what happens and after how long, and
 * LevelDefinition holds each wave's texts, speed settings and event. ShopperSpawner builds a fixed
 * list of steps in Awake, and each frame UpdateStep fires the next step once its delay since the
 * previous step has passed, spawning a shopper, starting a level or winning the game. Separately,
 * random shoppers spawn from randomSteps at jittered intervals. Shoppers call back through the
 * static instance to add score and to report a completed crossing, which ends the game as a loss.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// time is the delay in seconds after the previous step fires, not an absolute time; source and
/// destination matter only for shopper steps.
/// </summary>
[System.Serializable]
public class SpawnStep{
	public enum SpawnType {
		shopper,
		newLevel,
		wait,
		end
	}

	public SpawnType spawnType;
	public float time;
	public Transform source;
	public Transform destination;
	public string description;
}

/// <summary>
/// levelSpeed and levelTurnRate are copied to the spawner when the wave starts and are applied to
/// the NavMeshAgent of each shopper spawned after that.
/// </summary>
[System.Serializable]
public class LevelDefinition {
	[Multiline]
	public string title;
	[Multiline]
	public string blurb;
	[SerializeField]
	public UnityEvent events;
	public float levelSpeed = 1f;
	public float levelTurnRate = 120f;
}

public class ShopperSpawner : MonoBehaviour {

	/// <summary>
	/// Set in Awake, and ShopperAI reaches the spawner through it; with more than one spawner, the
	/// last one to wake wins.
	/// </summary>
	public static ShopperSpawner instance;

	// spawn triggers
	public Transform eTop;
	public Transform eBottom;
	public Transform eLeft;
	public Transform eRight;

	public ShopperAI shopperPrefab;

	/// <summary>
	/// Filled in code by InitSteps, not from the inspector.
	/// </summary>
	List<SpawnStep> steps = new List<SpawnStep> ();
	public List<SpawnStep> randomSteps;
	public float randomSpawnInterval;

	public List<LevelDefinition> levels;
	public bool gameOver;

	public DelayedEvent[] gameOverEvents;

	[SerializeField]
	public UnityEvent victoryEvent;
	public RectTransform victoryPanel;

	// screen stuff
	public RectTransform wavePanel;
	public Text waveTitleText;
	public Text waveBlurbText;
	public Text waveLabel;
	public Text scoreLabel;


	public float timer;
	public bool smiteEnabled;
	public AudioSource inGameMusic;
	public AudioSource gameOverMusic;
	
	/// <summary>
	/// stepIndex points at the next step to fire, and stepCount is cached in Start after InitSteps
	/// has filled the list.
	/// </summary>
	int stepIndex = 0;
	int stepCount;
	int levelIndex = 0;
	float nextStepTime = 0f;
	float score = 0f;
	float nextRandomSpawnTime;

	/// <summary>
	/// Advanced 90 degrees per spawn, so successive shoppers start at four points one unit around
	/// their source in turn.
	/// </summary>
	float spawnAngle = 0f;

	// Level modifiers
	public float levelSpeed = 1f;
	public float levelTurnRate = 120f;

	void Awake()
	{
		// Awake runs before any Start, so instance and steps are ready by the time Start and the
		// shoppers use them.
		instance = this;
		InitSteps ();
	}

	void AddShopperStep(float time, Transform source, Transform target) {
		var step = new SpawnStep ();
		step.spawnType = SpawnStep.SpawnType.shopper;
		step.time = time;
		step.source = source;
		step.destination = target;
		steps.Add (step);
	}

	void AddWaitStep(float time) {
		var step = new SpawnStep ();
		step.spawnType = SpawnStep.SpawnType.wait;
		step.time = time;
		steps.Add (step);
	}

	void AddNewLevelStep(float time) {
		var step = new SpawnStep ();
		step.spawnType = SpawnStep.SpawnType.newLevel;
		step.time = time;
		steps.Add (step);
	}

	void AddEndStep(float time) {
		var step = new SpawnStep ();
		step.spawnType = SpawnStep.SpawnType.end;
		step.time = time;
		steps.Add (step);
	}

	/// <summary>
	/// Delays chain from step to step: the wait fires 3 s after Start, level 1 and its first
	/// shopper follow at once, the second shopper comes 12 s later, and level 2 starts 45 s after
	/// that.
	/// </summary>
	void InitSteps() {
		AddWaitStep (3);
		AddNewLevelStep (0);
		AddShopperStep (0, eTop, eBottom);
		AddShopperStep (12, eBottom, eLeft);
		AddNewLevelStep (45);
		AddShopperStep (0, eTop, eBottom);
		AddShopperStep (0, eBottom, eTop);
		AddShopperStep (3, eTop, eBottom);
		AddShopperStep (3, eTop, eBottom);
		AddNewLevelStep (45);
		AddShopperStep (5, eBottom, eLeft);
		AddShopperStep (5, eBottom, eRight);
		AddShopperStep (5, eBottom, eTop);
		AddNewLevelStep (45);
		AddShopperStep (0, eLeft, eBottom);
		AddShopperStep (0, eRight, eBottom);
		AddShopperStep (0, eBottom, eLeft);
		AddShopperStep (5, eBottom, eRight);
		AddShopperStep (5, eBottom, eTop);
		AddShopperStep (5, eBottom, eTop);
		AddShopperStep (5, eBottom, eTop);
		AddShopperStep (5, eBottom, eTop);
		AddNewLevelStep (45);
		AddShopperStep (0, eRight, eBottom);
		AddShopperStep (0, eTop, eBottom);
		AddShopperStep (0, eLeft, eBottom);
		AddShopperStep (0, eBottom, eTop);
		AddShopperStep (2, eBottom, eTop);
		AddShopperStep (12, eRight, eBottom);
		AddShopperStep (0, eTop, eBottom);
		AddShopperStep (0, eLeft, eBottom);
		AddShopperStep (0, eBottom, eTop);
		AddShopperStep (2, eBottom, eTop);
		AddEndStep (50);

	}

	public void EnableSmite() {
		PlayerController.instance.smiteEnabled = true;
	}

	// Use this for initialization
	void Start () {
		stepCount = steps.Count;
		// The first step's time counts from here, as each later one counts from the step before.
		nextStepTime = Time.time + steps[0].time;
	}

	// Update is called once per frame
    void Update () {
        // UpdateStep runs before the game-over branch and returns on its own once gameOver is set.
        UpdateStep();
        if (gameOver)
        {
            HandleGameOverInputs();
        }
        else if (Input.GetKeyDown(KeyCode.Slash))
        {
            SkipToNextLevel();
        }

        // Random spawns are not guarded by gameOver, so they continue after the game ends.
        CheckGenerateRandomSpawn();

        timer = Time.time;
    }

    private void SkipToNextLevel()
    {
        // Moves stepIndex past pending shopper and wait steps to the next newLevel or end step and
        // makes that step due now, while scripted shoppers already out flee; it returns without
        // effect when no such step remains.
        var segmentComplete = false;
        while (!segmentComplete)
        {
            if (stepIndex >= steps.Count)
                return;

            var step = steps[stepIndex];
            if (step.spawnType == SpawnStep.SpawnType.newLevel || step.spawnType == SpawnStep.SpawnType.end)
            {
                // UpdateStep already ran this frame, so the step fires on the next frame.
                nextStepTime = Time.time;
                segmentComplete = true;
                MakeAllOldShoppersFlee();
            }
            else
                stepIndex++;

        }
    }

    private static void HandleGameOverInputs()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            Application.LoadLevel("title");
        }
    }

    private void CheckGenerateRandomSpawn()
    {
        // nextRandomSpawnTime starts at 0, so the first random shopper appears on the first frame;
        // with randomSpawnInterval 10, later gaps fall between 5 and 15 s.
        if (Time.time > nextRandomSpawnTime)
        {
            nextRandomSpawnTime = Time.time + Random.Range(randomSpawnInterval * 0.5f, randomSpawnInterval * 1.5f);
            GenerateRandomSpawn();
        }
    }

    private void UpdateStep()
    {
        if (gameOver)
            return;
        if (stepIndex >= stepCount)
            return;
        if (Time.time < nextStepTime)
            return;

        var step = steps[stepIndex];
        stepIndex += 1;
        // The following step is scheduled before this one runs, so its delay counts from this
        // moment; after the last step no time is set, and the stepCount guard stops any further
        // steps.
        if (stepIndex < stepCount)
        {
            nextStepTime = Time.time + steps[stepIndex].time;
        }

        switch (step.spawnType)
        {
            case SpawnStep.SpawnType.shopper:
                GenerateShopper(step);
                break;
            case SpawnStep.SpawnType.newLevel:
                StartNewLevel();
                break;
            case SpawnStep.SpawnType.end:
                WinGame();
                break;
            // A wait step only takes up its delay.
            case SpawnStep.SpawnType.wait:
                break;
        }
    }

    private void StartNewLevel()
    {
        // The increment comes first, so the first newLevel step shows levels[1] as WAVE 1;
        // levels[0] is never shown, and the five newLevel steps need six entries.
        levelIndex += 1;
        var level = levels[levelIndex];
        levelSpeed = level.levelSpeed;
        levelTurnRate = level.levelTurnRate;
        wavePanel.GetComponent<RectTransform>().anchoredPosition = new Vector2();
        waveTitleText.text = level.title;
        waveBlurbText.text = level.blurb;
        waveLabel.text = "WAVE " + levelIndex;
        // If the panel was inactive, activating it calls OnEnable, which already starts a fade;
        // Restart then cancels that fade and starts over, and it also covers a panel that is still
        // active.
        wavePanel.gameObject.SetActive(true);
        wavePanel.GetComponent<SimpleFadeInOut>().Restart();

        if (level.events != null)
            level.events.Invoke();
    }

	public void MakeAllOldShoppersFlee() {
		ShopperAI[] shoppers = transform.GetComponentsInChildren<ShopperAI>();
		foreach(var shopper in shoppers) {
			// Random shoppers are left alone; only scripted ones flee.
			if (!shopper.random) {
				shopper.LosePatienceNow ();
			}
		}
	}

    private void SetTextAlpha(Text text, float alpha)
    {
        var color = text.color;
        color.a = alpha;
        text.color = color;
    }

    private void WinGame()
    {
           // Setting gameOver stops further steps and enables the R key that reloads the title
           // scene.
           gameOver = true;
        victoryEvent.Invoke();
        victoryPanel.gameObject.SetActive(true);
        var camera = Camera.main.GetComponent<WorldFollowCamera>();
        camera.followVector = new Vector3(-1, 5, 2);
        camera.enabled = true;

        StartCoroutine(FadeMusic(inGameMusic, inGameMusic.volume, 0, 5));
        // The game-over track waits 2 s, then rises from 0.5 to full volume over 3 s, while the
        // in-game track fades to silence over 5 s.
        StartCoroutine(FadeMusic(gameOverMusic, 0.5f, 1, 3, 2));
    }

    private void GenerateRandomSpawn()
    {
        var step = randomSteps[Random.Range(0, randomSteps.Count)];
        GenerateShopper(step, true);
    }

    private void GenerateShopper(SpawnStep step, bool random = false)
    {
        // For example, the first spawn uses 90 degrees and is offset one unit along +z, and the
        // next uses 180 degrees and is offset one unit along -x.
        spawnAngle += 90f;
        Vector3 sourceLocation = step.source.transform.position;
        sourceLocation.x += Mathf.Cos(spawnAngle * Mathf.Deg2Rad);
        sourceLocation.z += Mathf.Sin(spawnAngle * Mathf.Deg2Rad);

        var shopper = Instantiate(shopperPrefab, sourceLocation, step.source.transform.rotation) as ShopperAI;
        shopper.source = step.source;
        shopper.destination = step.destination;
        shopper.random = random;
        
        if (random) {
            shopper.gameObject.name = "Random Shopper";
        }
        else {
            // UpdateStep has already advanced stepIndex, so the name carries the step's 1-based
            // position.
            shopper.gameObject.name = "Shopper " + stepIndex;
        }
        shopper.transform.SetParent(this.transform);
        var nav = shopper.GetComponent<NavMeshAgent>();
        // A prefab without a NavMeshAgent does not get the level's speed or turn rate.
        if (nav) {
            nav.speed = levelSpeed;
            nav.angularSpeed = levelTurnRate;
        }
    }

    public void AdjustScore(float adjustment)
    {
        score += adjustment;
        // The label shows the floored score, so 4999.7 displays as 4999.
        var roundScore = Mathf.FloorToInt(score);
        scoreLabel.text = roundScore.ToString();
    }

    public void CompleteCrossing(ShopperAI shopper)
    {
        // Only the first crossing counts; any later crossing, or one after a win, does nothing.
        if (!gameOver) {
            gameOver = true;
            Debug.Log("Crossing completed for " + shopper.gameObject.name);
            var camera = Camera.main.GetComponent<WorldFollowCamera> ();
            if (camera != null) {
                camera.followVector = new Vector3 (-1, 5, 2);
                camera.target = shopper.transform;
                camera.enabled = true;
            }

            foreach(var ev in gameOverEvents) {
                ev.gameObject.SetActive(true);
                ev.enabled = true;
            }
            StartCoroutine(FadeMusic(inGameMusic, inGameMusic.volume, 0, 5));
            StartCoroutine(FadeMusic(gameOverMusic, 0.5f, 1, 3, 2));
        }
    }

    public void FadeCameraToOutPosition()
    {
        StartCoroutine(FadeZoomOut());
    }

    private IEnumerator FadeZoomOut()
    {
        var followCam = Camera.main.GetComponent<WorldFollowCamera>();
        // Raises codeZoom by 0.05 per second until it exceeds 1.5; a value already above 1.5 is
        // left unchanged.
        while (followCam.codeZoom <= 1.5f)
        {
            followCam.codeZoom += Time.deltaTime * 0.05f;
            yield return 0;
        }
    }

    private IEnumerator FadeMusic(AudioSource source, float startVolume, float targetVolume, float duration, float delay = 0)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        source.gameObject.SetActive(true);
        float startTime = Time.time;
        float endTime = startTime + duration;
        source.volume = startVolume;
        while (Time.time < endTime)
        {
            // The fraction runs from 0 to 1 over the duration; for example, 2.5 s into a 5 s fade
            // the volume is halfway between start and target.
            source.volume = Mathf.Lerp(startVolume, targetVolume, (Time.time - startTime) / duration);
            yield return 0;
        }
        // A fade to zero or below also deactivates the source's object.
        if (targetVolume <= 0)
        {
            source.gameObject.SetActive(false);
        }
    }

    public void ResetWorldFollowCameraToPlayer()
    {
        var camera = Camera.main.GetComponent<WorldFollowCamera>();
        if (camera != null)
        {
            camera.target = PlayerController.instance.transform;
            camera.enabled = true;
        }
    }
    
}
