/*
 * Drives one shopper. At start it picks a random point on a unit circle as its offset, spawns an
 * invisible target for the movement agent to follow, and schedules its own destruction after 90
 * seconds. Update keeps that target beside the destination while patience lasts, and beside the
 * source after that. Staying in a PatienceDrainerZone drains patience, and touching
 * CrossingTrigger ids 0 and 1 completes the crossing, which is reported to
 * ShopperSpawner.instance. Losing patience shows a give-up message, adds score, doubles speed and
 * sends the shopper back toward its source.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShopperAI : MonoBehaviour {
	public Transform source;
	public Transform destination;
	public bool completed;
	public bool lostPatience;
	public Text textBubblePrefab;
	public ParticleSystem pushParticleSystem;
	public bool deletionQueued;
	public bool random;

	// next-level stuff
	public static Queue<int> previousSayings = new Queue<int>();
	[Multiline]
	public string[] giveUpMessages;


	// ============ Crossing Anim Nonsense
	bool[] crossed;

	// ============ MOVEMENT STUFF

	CharacterMovementAgent moveAgent;

	Vector3 myOffset;
	public float patience = 100;

	public Transform invisTargetPrefab;
	Transform myTarget;



    // Use this for initialization
    void Start () {
		moveAgent = GetComponent<CharacterMovementAgent>();
		
		// Indexed by triggerId, so only trigger ids 0 and 1 are valid.
		crossed = new bool[2];
		crossed[0] = false;
		crossed[1] = false;

		float angle = Random.Range(0.0f, Mathf.PI * 2f);
		myOffset = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * 1.0f;

		myTarget = Instantiate(invisTargetPrefab, destination.position, destination.rotation) as Transform;
		myTarget.name = "Target: " + name;
		moveAgent.target = myTarget;

		// OnDestroy then removes the spawned target as well.
		Destroy(gameObject, 90f);
	}
	
	// Update is called once per frame
	void Update () {
        if (patience > 0)
        {
            myTarget.position = destination.position + myOffset;
        }
        else
        {
            myTarget.position = source.position + myOffset;
        }
    }

	void OnTriggerStay(Collider other)
	{
		// Once the crossing is completed, patience no longer drains and triggers no longer count.
		if (!completed) {
			var zone = other.gameObject.GetComponent<PatienceDrainerZone>();
			if (zone != null) {
				patience -= zone.drainRate * Time.deltaTime;
				if (!lostPatience && patience <= 0) {
					LosePatienceNow ();
				}
			}
			// A shopper that has given up can no longer complete a crossing, even if it reaches
			// both triggers.
			if (!lostPatience) {
				var trigger = other.gameObject.GetComponent<CrossingTrigger> ();
				if (trigger != null) {
					crossed [trigger.triggerId] = true;
					completed = crossed [0] && crossed [1];
					if (completed) {
						CompleteCrossing ();
					}
				}
			}
		}
	}

	public void LosePatienceNow () {
		if (lostPatience) {
			return;
		}
		lostPatience = true;
		bool done = false;
		string message = "...";
		// Up to 20 draws look for a message index not among the recent ones; if every draw hits a
		// recent index, the placeholder message set above is kept.
		for (var tries = 20 ; !done && tries > 0 ; tries--) {
			var index = Random.Range(0, giveUpMessages.Length);
			done = !previousSayings.Contains(index);
			if (done) {
				previousSayings.Enqueue(index);
				// previousSayings is static and shared by all shoppers, so the last ten messages
				// shown by any shopper are avoided.
				if (previousSayings.Count > 10) {
					previousSayings.Dequeue();
				}
				message = giveUpMessages[index];
			}
		}
		var text = MainCanvas.DisplayText(textBubblePrefab, transform, message, new Vector3(0, 1, 0), 14);
		Destroy(text, 15f);

		ShopperSpawner.instance.AdjustScore (5000);
		// As a trigger, the collider no longer blocks other colliders while the shopper flees.
		GetComponent<Collider> ().isTrigger = true;
		GetComponent<Animator> ().speed = GetComponent<Animator> ().speed * 2;
		GetComponent<NavMeshAgent> ().angularSpeed = 360;

		moveAgent.speed *= 2;
		moveAgent.turnRate = 360;
		moveAgent.horizontal = 0;
		moveAgent.vertical = 0;
		// The agent now follows source directly instead of myTarget, so the shopper flees even
		// when patience is still positive, as when the spawner forces a flee.
		moveAgent.target = source;

		transform.LookAt(source.position + myOffset);
		moveAgent.DoPathSeek ();
	}

	void CompleteCrossing()
	{
		ShopperSpawner.instance.CompleteCrossing (this);
	}

	void OnDestroy()
	{
		if (myTarget != null) {
			Destroy(myTarget.gameObject);
		}
	}
}
