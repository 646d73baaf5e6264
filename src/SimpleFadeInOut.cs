/*
 * Fades every Graphic under this object in, holds them, then fades them out and deactivates the
 * object. This runs whenever the object is enabled or Restart is called, and each run cancels any
 * fade already in progress. With a zero fadeOutDuration the graphics stay visible and the object
 * stays active.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SimpleFadeInOut : MonoBehaviour {

    public float initialDelay;
    public float fadeInDuration;
    public float stayDuration;
    public float fadeOutDuration;
    
    // Use this for initialization
	void Start () {
	
	}

    public void Restart()
    {
        StopAllCoroutines();
        StartCoroutine(RunFading());
    }

    void OnEnable()
    {
        StopAllCoroutines();
        StartCoroutine(RunFading());
    }


    IEnumerator RunFading()
    {
        // Passing true includes inactive children, so hidden graphics are faded as well.
        var graphics = GetComponentsInChildren<Graphic>(true);

        // Alphas are reset to zero only when there is a delay; without one, the fade-in starts
        // from each graphic's current alpha.
        if (initialDelay > 0)
        {
            foreach(var graphic in graphics)
            {
                graphic.canvasRenderer.SetAlpha(0f);
            }
            yield return new WaitForSeconds(initialDelay);
        }

        foreach(var graphic in graphics) {
            graphic.enabled = true;
            graphic.CrossFadeAlpha(1.0f, fadeInDuration, false);
        }
        yield return new WaitForSeconds(fadeInDuration);
        yield return new WaitForSeconds(stayDuration);
        if (fadeOutDuration > 0) {
            foreach(var graphic in graphics) {
                graphic.CrossFadeAlpha(0.0f, fadeOutDuration, false);
            }
            // The extra 0.1 s lets the cross-fade finish before the object is switched off, which
            // also ends this coroutine.
            yield return new WaitForSeconds(fadeOutDuration + 0.1f);
            gameObject.SetActive(false);
        }
    }
}
