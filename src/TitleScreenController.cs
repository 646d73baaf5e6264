using UnityEngine;

public class TitleScreenController : MonoBehaviour {
    int clicks;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetMouseButtonDown(0))
        {
            clicks += 1;
        }

        // Loads main on the third click; clicks are never reset.
        if (clicks >= 3)
        {
            Application.LoadLevel("main");
        }
	}
}
