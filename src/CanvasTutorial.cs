/*
 * Shows a tutorial hint panel that is anchored left for both showing and hiding. It fills its
 * message and picture from arrays indexed by the current game mode and pauses the game while open.
 * Hiding the panel resumes the game.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CanvasTutorial : CanvasGame 
{
	public Text textMessage;
	public Image imageTutorial;

	public Sprite[] listImageTutorialHexPrefab;
	public Sprite[] listImageTutorialSQRPrefab;

	public string[] listStringTutorial;
	public string[] listStringTutorialHex;
	
	// Use this for initialization
	public override void Start ()
	{
        showAnchor = PopUpAnchor.Left;
        hideAnchor = PopUpAnchor.Left;
        base.Start ();

		//CONFIG HINT FOR GAME MODE HERE
		if (GameData.GetSharedGamedata().isHex) {
			textMessage.text = listStringTutorialHex[(int)GameControllerHex.gameMode];
			imageTutorial.sprite = listImageTutorialHexPrefab[(int)GameControllerHex.gameMode];
		} else {
			// Each array needs an entry at every mode's integer value. In square play the
			// DoubleCross mode is skipped, so the text and image keep whatever they held already.
			if (GameController.gameMode != GameController.GameMode.DoubleCross) {
			textMessage.text = listStringTutorial [(int)GameController.gameMode];
			imageTutorial.sprite = listImageTutorialSQRPrefab [(int)GameController.gameMode];
		}
		}
			
		PauseGame ();
	}

	public override void DidHidePanelMain ()
	{
		base.DidHidePanelMain ();

		ResumeGame ();
	}

	private string GetImageFilename ()
	{
		return null;
	}

	// Update is called once per frame
	void Update ()
	{
	}
}
