/*
 * Gives this renderer a random material from choice when it starts, avoiding indices recently
 * picked by any picker with the same choiceType. The static queue for each type is shared by all
 * instances and is trimmed after every pick.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomMaterialPicker : MonoBehaviour {
	public Material[] choice;
	public string choiceType = "default";
	public int nonRepeatInterval = 5;
	static Dictionary<string, Queue<int>> choiceTracker = new Dictionary<string, Queue<int>> ();

	// Use this for initialization
	void Start () {
		Queue<int> tracker = null;
		if (!choiceTracker.TryGetValue (choiceType, out tracker)) {
			tracker = new Queue<int>();
			choiceTracker[choiceType] = tracker;
		}
		bool done = false;
		int tries = 0;
		while (!done) {
			int index = Random.Range(0, choice.Length);
			// After choice.Length rejected draws, the current index is accepted even if it is
			// recent, so the loop ends whenever choice has entries.
			if (!tracker.Contains(index) || tries >= choice.Length) {
				GetComponent<Renderer>().sharedMaterial = choice[index];
				tracker.Enqueue(index);
				done = true;
			}
			tries += 1;
		}
		// Trims to nonRepeatInterval - 1 entries, so with the default 5 only the last 4 picks of
		// this type are avoided.
		while (tracker.Count >= nonRepeatInterval) {
			tracker.Dequeue();
		}
    }
}
