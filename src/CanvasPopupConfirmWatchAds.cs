/*
 * A popup that asks the player to watch a set number of rewarded videos to turn ads off for a
 * while. The watched count is a static field mirrored in PlayerPrefs, so progress survives closing
 * the popup and restarting the app, and it is reset to zero once the target is met. A
 * once-a-second poll enables the watch button only while a reward ad is loaded.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasPopupConfirmWatchAds : CanvasPopupConfirm {
	public delegate void CompletedOneVideo ();
	
	public Text textMessage;
	public Text textProgress;
	public Button buttonTurnOffAds;
	public SpriteState spriteSwapState;

	private int numVideos = 1;

	private static int currentNumVideos = 0;
	private static string KEY_CURRENT_NUM_VIDESOS = "current_num_videos";

	private CanvasPopupConfirmWatchAds instance;
	public CompletedOneVideo completedOneVideo = null;

	protected override void Awake ()
	{
		base.Awake ();

		instance = this;
		// This overwrites any inspector value with the button's own sprite state, which is
		// restored whenever the transition switches back to SpriteSwap.
		spriteSwapState = buttonTurnOffAds.spriteState;

		numVideos = FirebaseRemoteConfig.removeAdsTempNumVideos;
		string watchVideo = "A VIDEO";
		if (FirebaseRemoteConfig.removeAdsTempNumVideos > 1) {
			watchVideo = FirebaseRemoteConfig.removeAdsTempNumVideos + " VIDEOS";
		}

		// With 2 videos and a time of 30, this reads "If you watch 2 VIDEOS, the ads will be
		// removed in 30 MINS"; 60 minutes gives "A HOUR".
		if (FirebaseRemoteConfig.removeAdsTempTime < 60) {
			textMessage.text = string.Format("If you watch {0}, the ads will be removed in {1:D2} MINS",
				watchVideo, FirebaseRemoteConfig.removeAdsTempTime);
		} else {
			// 90 minutes prints "1.5 HOURS".
			float hours = FirebaseRemoteConfig.removeAdsTempTime / 60f;
			string textHour = "A HOUR";
			if (hours > 1) {
				textHour = hours + " HOURS";
			}
			textMessage.text = string.Format("If you watch {0}, the ads will be removed in {1}",
				watchVideo, textHour);
		}

		currentNumVideos = PlayerPrefs.GetInt(KEY_CURRENT_NUM_VIDESOS);
		UpdateFinishOneRewardVideos(currentNumVideos);

		// Polls every second starting at once. A confirm click turns the button off, and a later
		// tick turns it back on if another ad has loaded.
		InvokeRepeating("CheckRewardAdsLoaded", 0, 1);
	}

	// Use this for initialization
	public override void Start () {
		base.Start ();
	}

	public static string GetTextCurrentProgress() {
		return PlayerPrefs.GetInt(KEY_CURRENT_NUM_VIDESOS) + "/" + FirebaseRemoteConfig.removeAdsTempNumVideos;
	}

	public void UpdateFinishOneRewardVideos(int watchedVideos) {
		textProgress.text = watchedVideos + "/" + FirebaseRemoteConfig.removeAdsTempNumVideos;

	}

	// Update is called once per frame
	void Update () {
	
	}

	void CheckRewardAdsLoaded() {
		if (currentNumVideos < numVideos) {
				buttonTurnOffAds.interactable = GoogleMobileAdsDemoScript.instance.IsRewardAdsLoaded();
				if (buttonTurnOffAds.interactable) {
					buttonTurnOffAds.transition = Selectable.Transition.SpriteSwap;
					buttonTurnOffAds.spriteState = spriteSwapState;
				} else {
					buttonTurnOffAds.transition = Selectable.Transition.None;
				}
		}
	}

	public override void ButtonCloseOnClicked ()
	{
		base.ButtonCloseOnClicked ();
	}

	/// <summary>
	/// Does not call the base confirm. Each click plays one reward ad, and the popup reports true
	/// and hides only when the target is reached, for example on the third watched video when the
	/// target is 3.
	/// </summary>
	public override void ButtonConfirmOnClicked ()
	{
			buttonTurnOffAds.interactable = false;
			buttonTurnOffAds.transition = Selectable.Transition.None;
			GoogleMobileAdsDemoScript.instance.ShowRewardAds (delegate(bool onRewardVideoWatched) {
				if (onRewardVideoWatched) {
					currentNumVideos++;
					PlayerPrefs.SetInt(KEY_CURRENT_NUM_VIDESOS, currentNumVideos);
					UpdateFinishOneRewardVideos(currentNumVideos);

					if (completedOneVideo != null) {
						completedOneVideo();
					}

					// A stored count already above a lowered target also completes it.
					if (currentNumVideos >= numVideos) {
						currentNumVideos = 0;
						PlayerPrefs.SetInt(KEY_CURRENT_NUM_VIDESOS, currentNumVideos);
						GoogleMobileAdsDemoScript.instance.DisableAds ();
						popupSelection(true);
						HidePanelMain();

						FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "play_open_watch_ads_temp_remove_success");
					}
				}
			});
	}

	void OnApplicationPause(bool pause) {
		// On return from the background, the button state is refreshed at once instead of waiting
		// for the next poll tick.
		if (!pause) {
			CheckRewardAdsLoaded();
		}
	}
}
