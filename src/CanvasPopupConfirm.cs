/*
 * A yes/no popup that reports the choice through the popupSelection callback and then hides
 * itself, pausing the game while it is shown when pauseGame is set.
 */
using UnityEngine;

public class CanvasPopupConfirm : CanvasGame {

	public delegate void PopupSelection (bool confirmed);
	public PopupSelection popupSelection;

	public bool pauseGame = true;

	public override void Start ()
	{
		base.Start ();
	}

	// Update is called once per frame
	void Update () {
	
	}

	public virtual void ButtonConfirmOnClicked ()
	{
		// popupSelection is called without a null check, so it must be assigned before either
		// button is clicked.
		popupSelection(true);
		HidePanelMain ();
	}

	public virtual void ButtonCloseOnClicked ()
	{
		popupSelection(false);
		HidePanelMain ();
	}

	public override void HidePanelMain ()
	{
		base.HidePanelMain ();
	}

	public override void ShowPanelMain()
	{
		base.ShowPanelMain();

		if (pauseGame) {
			PauseGame();
		}
	}
	
	public override void DidHidePanelMain ()
	{
		base.DidHidePanelMain ();

		if (pauseGame) {
			ResumeGame();
		}
	}
}
