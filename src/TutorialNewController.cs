/*
 * Runs a two-step tutorial overlay. On wake it becomes the static instance, hides the game and
 * blocks the main menu; it then spawns the first step, or only the second when showMagicHatOnly is
 * set, and fades the backdrop image out. Finishing a step or going back cross-fades through the
 * backdrop and swaps step objects while it is opaque. Finishing the last step shows the game
 * again, destroys the overlay and unblocks the menu.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TutorialNewController : MonoBehaviour
{
    public Image fadeBgrImage;
    public GameObject tutorial1Prefab;
    public GameObject tutorial2Prefab;

    private float fadeTime = 1.0f;

    public bool showMagicHatOnly = false;

    private GameController mainGameController;

    private GameObject tutorial1;
    private GameObject tutorial2;

    public static TutorialNewController instance;

	// Use this for initialization
	void Awake () {
        instance = this;
        // Cached once here and later used to show the game again, while the step check below reads
        // GameController.instance afresh.
        mainGameController = GameController.instance;
		if (mainGameController) {
			mainGameController.HideAll ();
		}
        if (CanvasMainMenu.instance != null)
            CanvasMainMenu.instance.panelDisable.SetActive(true);
	}
	
	// Use this for initialization
	void Start () {
        if (showMagicHatOnly)
        {
            tutorial2 = Instantiate(tutorial2Prefab, transform);
        }
        else
        {
            tutorial1 = Instantiate(tutorial1Prefab, transform);
        }
        // The backdrop must start visible; it fades to 0 over fadeTime (1 s) and is then disabled
        // so it stops covering the scene.
        fadeBgrImage.DOFade(0, fadeTime).onComplete = () => {
            fadeBgrImage.gameObject.SetActive(false);
        };
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void FinishCurrentTutorial() {
        StartCoroutine(FinishCurrentTutorialCoroutine());
	}

    IEnumerator FinishCurrentTutorialCoroutine()
    {
        // After this 0.5 s delay each transition fades in for fadeTime * 0.5 = 0.5 s and out for
        // another 0.5 s, about 1.5 s in all.
        yield return new WaitForSeconds(0.5f);
        // Step 0 moves on to the second step; any other step ends the tutorial. Without a game
        // controller the step shown tells: the first one while tutorial1 is up.
        if (GameController.instance ? GameController.instance.stepTutorial == 0 : tutorial1 != null)
        {
            fadeBgrImage.gameObject.SetActive(true);
            fadeBgrImage.DOFade(1, fadeTime * 0.5f).onComplete = () =>
            {
                // The swap happens while the backdrop is fully opaque, so the change of step is
                // not seen.
                Destroy(tutorial1);
                tutorial2 = Instantiate(tutorial2Prefab, transform);
                fadeBgrImage.DOFade(0, fadeTime * 0.5f).onComplete = () =>
                {
                    fadeBgrImage.gameObject.SetActive(false);
                };
            };
        }
        else
        {
            fadeBgrImage.gameObject.SetActive(true);
            fadeBgrImage.DOFade(1, fadeTime * 0.5f).onComplete = () =>
            {
                // tutorial2 must exist here; it is only deactivated now and is destroyed with this
                // object, its parent, when the last fade ends.
                tutorial2.SetActive(false);
                if (mainGameController)
                {
                    mainGameController.ShowAll();
                }
                fadeBgrImage.DOFade(0, fadeTime * 0.5f).onComplete = () =>
                {
                    // The menu is unblocked only after the final fade, so it stays blocked for the
                    // whole transition.
                    Destroy(gameObject);
                    if (CanvasMainMenu.instance != null)
                        CanvasMainMenu.instance.panelDisable.SetActive(false);
                };
            };
        }
    }

    /// <summary>
    /// Reverses the step-0 transition: behind the opaque backdrop the second step is destroyed and
    /// a fresh first step is spawned.
    /// </summary>
    public void BackToTutorial1()
    {
        fadeBgrImage.gameObject.SetActive(true);
        fadeBgrImage.DOFade(1, fadeTime * 0.5f).onComplete = () =>
        {
            Destroy(tutorial2);
            tutorial1 = Instantiate(tutorial1Prefab, transform);
            fadeBgrImage.DOFade(0, fadeTime * 0.5f).onComplete = () =>
            {
                fadeBgrImage.gameObject.SetActive(false);
            };
        };
    }
}
