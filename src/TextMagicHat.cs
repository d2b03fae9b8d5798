using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the stored magic-hat count. UpdateText must be called after the count changes.
/// </summary>
public class TextMagicHat : MonoBehaviour {
	public static TextMagicHat instance;
	private Text text;

	void Awake() {
		instance = this;
		text = GetComponent<Text> ();
	}

	// Use this for initialization
	void Start () {
		UpdateText ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void UpdateText() {
		text.text = GameData.GetSharedGamedata ().numMagicHat.ToString();
	}
}
