/*
 * Drives the Animator float parameter named by key with a sine wave whose period is periodTime
 * seconds, mapped from -1..1 onto minValue..maxValue.
 */
using UnityEngine;

public class SinusoidalWander : MonoBehaviour {

	public float periodTime = 2.0f;
	public float maxValue = 1.0f;
	public float minValue = 0.0f;

	public string key = "breath";

	Animator animator;
	float currentPosition;

	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator> ();
	}
	
	// Update is called once per frame
	void Update () {
		currentPosition += Time.deltaTime / periodTime;
        float val = Mathf.Sin(currentPosition * Mathf.PI * 2f);
        // With min 0 and max 1, a sine of 1 gives 1, -1 gives 0 and 0 gives 0.5.
        val = (maxValue - minValue) * (val / 2f + 0.5f) + minValue;
		animator.SetFloat (key, val);
	}
}
