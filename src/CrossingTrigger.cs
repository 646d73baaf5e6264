using UnityEngine;

/// <summary>
/// On a trigger collider; a shopper that touches trigger 0 and trigger 1 completes a crossing.
/// </summary>
public class CrossingTrigger : MonoBehaviour {
	public int triggerId;
}
