using UnityEngine;

/// <summary>
/// Holds domain fragments and a redirect URL set in the inspector.
/// </summary>
public class WebLocationChecker : MonoBehaviour {
	public string[] domainMustContain;
	public string redirectURL;

	void Awake()
	{
	}
}
