using UnityEngine;

public class PlayerController : MonoBehaviour {
	public static PlayerController instance;
	public bool smiteEnabled;

	CharacterMovementAgent moveAgent;

	void Awake () {
		instance = this;
	}

	// Use this for initialization
	void Start () {
		moveAgent = GetComponent<CharacterMovementAgent> ();
	}
	
	// Update is called once per frame
	void Update () {
		moveAgent.horizontal = Input.GetAxis ("Horizontal");
		moveAgent.vertical = Input.GetAxis ("Vertical");
	}
}
