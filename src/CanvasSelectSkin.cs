/*
 * A skin picker that tints each button's swatch with the matching shape color and marks the chosen
 * skin with a darker background. Selecting a skin stores its index and logs it, and opening the
 * panel selects the current skin.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasSelectSkin : MonoBehaviour {
	public Button[] buttons;
	public GameObject mainPanel;

	void Start () {
		mainPanel.GetComponent<Image> ().color = Camera.main.backgroundColor;

		//init button colors
		int sIndex = 0;
		foreach (Button b in buttons) {
			// Each button needs at least two Images among itself and its children, and shapeColors
			// needs an entry for every button index.
			Image[] imgs = b.GetComponentsInChildren<Image> ();
			imgs [0].color = Utilities.getColorFromRGB (160, 160, 160);
			imgs [1].color = BlockRandomData.GetSharedInstance ().shapeColors [sIndex];
			sIndex++;
		}

		GameData.GetSharedGamedata ();
		ButtonSelect (ThemeModeController.CurrentSkinIndex ());
	}

	void Update () {
	
	}

	public void ButtonSelect(int index) {
		int i = 0;
		foreach (Button b in buttons) {
			Image imgbg = b.GetComponentsInChildren<Image> ()[0];

			if (i != index) {
				imgbg.color = Utilities.getColorFromRGB (160, 160, 160);
			} else {
				imgbg.color = Utilities.getColorFromRGB (100, 100, 100);
			}
			i++;
		}

		ThemeModeController.UpdateToSkinIndex (index);    

		FirebaseTracker.LogEventOldFirebase (VersionConfig.PREFIX + "settings_click_change_skin_" + index);
		FirebaseTracker.LogPressButton ("skin_change");
	}

	public void ButtonBack() {
		Destroy (gameObject);
	}
}
