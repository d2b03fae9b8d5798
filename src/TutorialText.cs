using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Caches the Text component on Awake.
/// </summary>
public class TutorialText : MonoBehaviour {
	private Text text;

	void Awake() {
		text = GetComponent<Text> ();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
