using UnityEngine;

public class ScreenShake : MonoBehaviour {
	float jitter;
	public float decay = 1;
	public float defaultFOV = 60;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (Mathf.Abs(jitter) > 0.01f) {
		    Camera.main.fieldOfView = defaultFOV + Random.Range (-jitter, jitter);
		} else {
			jitter = 0;
		}
		// Jitter eases toward zero each frame. Once it drops below 0.01, the field of view is no
		// longer changed.
		jitter = Mathf.Lerp (jitter, 0, decay * Time.deltaTime);
	}

	public void Shake(float amount) {
		// Shakes stack, because each call adds to whatever jitter is left.
		jitter += amount;
		enabled = true;
	}
}
