/*
 * Keeps a UI element over a world target by projecting target position plus offset to the screen
 * each frame and adding a pixel offset that drifts by pixelVelocity per second. The element
 * destroys itself once the target is gone.
 */
using UnityEngine;

public class UIFollow : MonoBehaviour {
    public Transform target;
    RectTransform myRectTransform;

    public Vector3 offset = Vector3.zero;
    public Vector3 pixelOffset = Vector3.zero;
    public Vector3 pixelVelocity = Vector3.zero;

	// Use this for initialization
	void Start () {
        myRectTransform = GetComponent<RectTransform>();
	}
	
	// Update is called once per frame
	void Update () {
        if (target == null)
        {
            Destroy(this.gameObject);
        }
        else
        {

            Vector3 screenTarget =  Camera.main.WorldToScreenPoint(target.position + offset) + pixelOffset;
            // The drift is added after this frame's position is computed, so it first shows on the
            // next frame.
            pixelOffset += pixelVelocity * Time.deltaTime;
            myRectTransform.position = screenTarget;

        }

	}
}
