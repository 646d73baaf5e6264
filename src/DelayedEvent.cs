using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class DelayedEvent : MonoBehaviour {
	public float delay;
	public UnityEvent delayedEvent;

	/// <summary>
	/// Each time it is enabled, waits delay seconds, then invokes delayedEvent.
	/// </summary>
	void OnEnable () {
		StartCoroutine (InvokeAfterDelay ());
	}

	IEnumerator InvokeAfterDelay () {
		yield return new WaitForSeconds (delay);
		delayedEvent.Invoke ();
	}
}
