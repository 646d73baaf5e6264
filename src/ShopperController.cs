/*
 * Steers a NavMeshAgent toward target. The path is re-requested at random intervals between
 * minRepathInterval and maxRepathInterval rather than every frame, and a null target leaves the
 * last destination in place.
 */
using UnityEngine;

public class ShopperController : MonoBehaviour {
	public Transform target;
	NavMeshAgent agent;

	float nextRepathTime = 0;
	public float minRepathInterval = 0.25f;
	public float maxRepathInterval = 0.5f;

	// Use this for initialization
	void Start () {
		agent = GetComponent<NavMeshAgent> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (target != null && Time.time >= nextRepathTime) {
			agent.SetDestination (target.position);
			nextRepathTime = Time.time + Random.Range (minRepathInterval, maxRepathInterval);
		}
	}
}
