/*
 * Shows the quit confirmation. Yes quits at the end of the current frame, No destroys the popup,
 * and both clear the static reference set in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class CanvasExitGame : CanvasGame {

    public static CanvasExitGame shareInstance;

    public override void Start()
    {
        shareInstance = this;
    }

    // Update is called once per frame
    void Update () {
		
	}

    public void ButtonYes() {

        StartCoroutine(Quit());
        shareInstance = null;
    }

    public void ButtonNo() {
        Destroy(gameObject);

        shareInstance = null;
    }

    public static IEnumerator Quit()
    {
        // Waiting for the end of the frame lets the current frame finish rendering before the app
        // quits.
        yield return new WaitForEndOfFrame();
        Application.Quit();
    }

}
