using UnityEngine;

/// <summary>
/// Attached as a component but both Unity callbacks are empty, so it reacts to nothing.
/// </summary>
public class InputControlMatch2x2 : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
