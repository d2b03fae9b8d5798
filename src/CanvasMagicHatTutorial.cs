/*
 * Two-page magic-hat tutorial that shows the player's hat count and closes itself after the last
 * page.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CanvasMagicHatTutorial : CanvasGame
{
    int page = 1;
    public Text textPage, textContent1, textContent2, textNumHat;

    public override void Start()
    {
        base.Start();

        if (textNumHat != null)
        {
            textNumHat.text = "x" + GameData.GetSharedGamedata().numMagicHat;
        }
    }

    public void ButtonNextPage()
    {
        page++;
        // The first press switches to page two; any later press hides the panel.
        if (page == 2)
        {
            textContent1.gameObject.SetActive(false);
            textContent2.gameObject.SetActive(true);
            textPage.text = "2/2";
        }
        else
        {
            HidePanelMain();
        }
    }
}
