using UnityEngine;

/// <summary>
/// Sends a page whose address contains none of domainMustContain to redirectURL; a page on one of
/// them is left alone.
/// </summary>
public class WebLocationChecker : MonoBehaviour {
	public string[] domainMustContain;
	public string redirectURL;

	void Awake()
	{
		foreach (var domain in domainMustContain) {
			if (Application.absoluteURL.Contains(domain))
				return;
		}
		Application.OpenURL(redirectURL);
	}
}
