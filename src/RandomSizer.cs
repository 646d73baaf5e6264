using UnityEngine;

public class RandomSizer : MonoBehaviour {

	public float minSize = 0.8f;
	public float maxSize = 1.2f;

	// Use this for initialization
	void Start () {
		float size = Random.Range (minSize, maxSize);
		// Multiplies the existing scale uniformly, so the prefab's proportions are kept.
		transform.localScale = transform.localScale * size;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
