/*
 * Follows a target from followVector, scaled by mouse-wheel zoom, codeZoom and target speed, so a
 * faster target pulls the camera further back. Position and rotation ease toward their goals each
 * frame, and the public setters let events change the rates and the follow vector.
 */
using UnityEngine;

public class WorldFollowCamera : MonoBehaviour {
    public Transform target;
    public float scale = 1.0f;
    public float followLerpRate = 10f;
    public float lookAtLerpRate = 1f;
    public float zoomRate = 1f;
    public float codeZoom = 1.5f;
    public float targetSpeedLerpRate = 0.5f;
    public float targetSpeedMinZoom = 0.5f;
    public float targetSpeedMaxZoom = 1.5f;
    public float maxTargetSpeed = 20f;
    public Vector3 followVector = new Vector3(0, 20, 10);

    // hacky stuff
    float realScale;
    Vector3 oldTargetPosition;
    float targetSpeed;

    public void SetFollowLerpRate(float rate)
    {
        followLerpRate = rate;
    }

    public void SetLookAtRate(float rate)
    {
        lookAtLerpRate = rate;
    }

    public void SetFollowVector(Vector3 vector)
    {
        followVector = vector;
    }

	// Use this for initialization
    void Start()
    {
        realScale = scale;
    }

	// Update is called once per frame
	void Update () {
        // Skipping paused or tiny frames avoids dividing by a near-zero deltaTime in the speed
        // estimate.
        if (Time.timeScale <= 0.01f || Time.deltaTime <= 0.001f)
        {
            return;
        }

        var rawSpeed = 0f;
        if (target != null) {
            rawSpeed = Vector3.Distance(target.position, oldTargetPosition) / Time.deltaTime;
            oldTargetPosition = target.position;
        }
        // Speed is smoothed, so a brief jump in the target's speed changes the zoom only
        // gradually.
        targetSpeed = Mathf.Lerp(targetSpeed, rawSpeed, targetSpeedLerpRate * Time.deltaTime);

        var mouseScroll = Input.GetAxis("Mouse ScrollWheel");
        // With the defaults, a targetSpeed of 10 out of 20 gives a multiplier of 1.0; Mathf.Lerp
        // clamps its fraction, so any speed above 20 stays at 1.5.
        var targetSpeedMultiplier = Mathf.Lerp(targetSpeedMinZoom, targetSpeedMaxZoom, targetSpeed / maxTargetSpeed);
        // Wheel forward brings the camera closer.
        scale -= mouseScroll * zoomRate;
        scale = Mathf.Clamp(scale, 0.5f, 2);
        // realScale eases toward the clamped wheel scale, so zoom changes are smoothed.
        realScale = Mathf.Lerp(realScale, scale, 3f * Time.deltaTime);

	    if (target != null) {
	        // With realScale 1, codeZoom 1.5, multiplier 1 and the default followVector (0, 20,
	        // 10), the goal is 30 units above the target and 15 units along +z.
	        transform.position = Vector3.Lerp(transform.position, target.position + (realScale * codeZoom * targetSpeedMultiplier) * followVector, followLerpRate * Time.deltaTime);
	        var desiredRotation = Quaternion.LookRotation(Vector3.Normalize(target.position - transform.position));
            transform.rotation = Quaternion.Slerp(transform.rotation, desiredRotation, lookAtLerpRate * Time.deltaTime);
        }
	}
}
