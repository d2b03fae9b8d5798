/*
 * Runs the tutorial scene as a row of step objects. Start resets the tutorial flags, applies the
 * non-hex theme to the background and tiles, and parks every step after the first one screen width
 * to the right, hidden. Each GoToNextStep slides the current step off to the left and the next one
 * into the centre. After the last step it opens the mode selection.
 */
using UnityEngine;
using DG.Tweening;

public class TutorialController : MonoBehaviour {

    int iStep;
    public GameObject[] listStep;

    GameObject currentStep;


    // Use this for initialization
    void Start()
    {
        EnableShowTutorial();
        GameData.GetSharedGamedata().isHex = false;

        if (VersionConfig.USING_COLOR_BACKGROUND)
        {
            GameObject background = GameObject.Find("background");
            if (background)
            {
                background.SetActive(false);
            }

            ThemeModeController.UpdateThemMode(false);
        }

        foreach (var tileBgr in GameObject.FindGameObjectsWithTag("TileBgr"))
        {
            ThemeModeController.SetTileBgrDesign(tileBgr, false);
        }

        for (int i = 0; i < 3; i++)
        {
            foreach (var tile in GameObject.FindGameObjectsWithTag("Tile" + i))
            {
                int type = i;
                // The tag number is overwritten, so tiles under all three tags get design type 0.
                type = 0;
                ThemeModeController.SetTileDesign(tile, type);
            }
        }

        

        for (int i = 1; i < listStep.Length; i++)
        {
            Bounds bounds = Utilities.OrthographicBounds();
            // Every step after the first starts one screen width to the right of where it was
            // placed, ready to slide in.
            listStep[i].transform.position += new Vector3(bounds.size.x, 0, 0);
            listStep[i].SetActive(false);
        }
    }

    public static void EnableShowTutorial() {

        // The keys are built from a bool's ToString, giving names such as ShowTutorial0False; five
        // non-hex flags and four hex flags are set to 1.
        PlayerPrefs.SetInt("ShowTutorial0" + false.ToString(), 1);

        PlayerPrefs.SetInt("ShowTutorial1" + false.ToString(), 1);

        PlayerPrefs.SetInt("ShowTutorial2" + false.ToString(), 1);

        PlayerPrefs.SetInt("ShowTutorial3" + false.ToString(), 1);

        PlayerPrefs.SetInt("ShowTutorial4" + false.ToString(), 1);

        //Hex
        PlayerPrefs.SetInt("ShowTutorial0" + true.ToString(), 1);

        PlayerPrefs.SetInt("ShowTutorial1" + true.ToString(), 1);

        PlayerPrefs.SetInt("ShowTutorial2" + true.ToString(), 1);

        PlayerPrefs.SetInt("ShowTutorial3" + true.ToString(), 1);

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void GoToNextStep() {

        Bounds bounds = Utilities.OrthographicBounds();

        currentStep = listStep[iStep];

        iStep++;

        // Once iStep passes the last index there is no next step, so the tutorial ends and the
        // mode selection opens.
        if (iStep <= listStep.Length - 1) {

            GameObject nextStep = listStep[iStep];
            nextStep.SetActive(true);

            // HideLastStep reads the currentStep field when this tween finishes, so it hides
            // whichever step was stored last.
            currentStep.transform.DOMoveX(-bounds.size.x, 0.8f).OnComplete(HideLastStep);
            // A step sits at the world origin while shown, so the next step slides from its parked
            // spot to zero.
            nextStep.transform.DOMove(Vector3.zero, 0.8f);

        } else {

            GoToGameScene();

        }
        
    }

    void HideLastStep() {
        currentStep.SetActive(false);

    }

    public void GoToGameScene()
    {
        PlayerPrefs.SetInt("ShowTutorial", 1);
        // Sets ShowTutorial to 1 before asking the main menu canvas to show the mode selection,
        // passing false.
        CanvasMainMenu.ShowSelectModes(false);
    }

}
