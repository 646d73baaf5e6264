using UnityEngine;

public class CharacterMovementAgent : MonoBehaviour {
	public Transform target;
	public float speed = 3f;
	public float turnRate = 180f;
	public float horizontal;
	public float vertical;

	// Use this for initialization
	void Start () {
		// Shoppers get the level's speed and turn rate on their NavMeshAgent at spawn time.
		var nav = GetComponent<NavMeshAgent> ();
		if (nav) {
			speed = nav.speed;
			turnRate = nav.angularSpeed;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Without a target the inputs are set from outside, as the player's are.
		if (target != null) {
			DoPathSeek ();
		}
		transform.rotation = Quaternion.AngleAxis (horizontal * turnRate * Time.deltaTime, Vector3.up) * transform.rotation;
		transform.position += transform.forward * (vertical * speed * Time.deltaTime);
	}

	public void DoPathSeek () {
		var toTarget = target.position - transform.position;
		toTarget.y = 0;
		if (toTarget.magnitude < 0.5f) {
			horizontal = 0;
			vertical = 0;
			return;
		}
		var forward = transform.forward;
		var angle = Mathf.DeltaAngle (Mathf.Atan2 (forward.x, forward.z) * Mathf.Rad2Deg, Mathf.Atan2 (toTarget.x, toTarget.z) * Mathf.Rad2Deg);
		// Turns toward the target, and walks on only when roughly facing it.
		horizontal = Mathf.Clamp (angle / 30f, -1f, 1f);
		vertical = Mathf.Abs (angle) < 60f ? 1f : 0f;
	}
}
