/*
 * A Twitter share button that gives the base class its own PlayerPrefs keys, so its reward timer
 * is kept apart from other share buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonShareTwitter : ButtonShareSocial {

	protected override void Awake() {
    	base.Awake();
    	keyTime = "share_twitter_time";
    	key = "share_twitter_1";
    }

	protected override void Start() {
    	base.Start();
    }

	private void Update () {

    }

}
