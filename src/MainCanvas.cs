using UnityEngine;
using UnityEngine.UI;

public class MainCanvas : MonoBehaviour {
	public static MainCanvas instance;

	void Awake () {
		instance = this;
	}

	/// <summary>
	/// Shows message in a copy of prefab under the canvas, kept over target by its UIFollow.
	/// </summary>
	public static Text DisplayText (Text prefab, Transform target, string message, Vector3 offset, int fontSize) {
		var text = Instantiate (prefab) as Text;
		text.transform.SetParent (instance.transform);
		text.text = message;
		text.fontSize = fontSize;
		var follow = text.GetComponent<UIFollow> ();
		follow.target = target;
		follow.offset = offset;
		return text;
	}
}
