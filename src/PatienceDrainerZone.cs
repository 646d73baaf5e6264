using UnityEngine;

/// <summary>
/// On a trigger collider; a shopper inside loses drainRate patience a second.
/// </summary>
public class PatienceDrainerZone : MonoBehaviour {
	public float drainRate;
}
