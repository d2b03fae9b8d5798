/*
 * A panel that offers temporary ad removal for watching rewarded videos. It swaps between a watch
 * button with progress and a message line, which shows either the countdown or "Ads removed!".
 * Countdown ticks and the stop signal come from delegates on the ads script, subscribed in Start
 * and removed in OnDestroy. Update keeps the button enabled only while a reward ad is loaded.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelRemoveAdsTemp : MonoBehaviour {
	public Text textMessage;
	public Text textTime;
	public Text textWillBeRemoved;
	public Text textProgress;
	public Image imgNotify;
	public Button buttonWatchAds;

	public static bool viewAdsReward = false;

	public static PanelRemoveAdsTemp instance;

	void Awake ()
	{
		instance = this;

		// When the quotient is above zero, the duration is shown in hours; otherwise it shows the
		// raw minute count.
		float hours = FirebaseRemoteConfig.removeAdsTempTime / 60;
		if (hours > 0) {
			textTime.text = hours + " hours";
		} else {
			textTime.text = FirebaseRemoteConfig.removeAdsTempTime + " mins";
		}

		if (textProgress) {
			textProgress.text = CanvasPopupConfirmWatchAds.GetTextCurrentProgress();
		}
	}

	// Use this for initialization
	void Start () {
		GoogleMobileAdsDemoScript.instance.myUpdateRATempTimeDelegate += UpdateTime;
		GoogleMobileAdsDemoScript.instance.myStopUpdateRATempTimeDelegate += StopUpdateTime;
		if (GameData.GetSharedGamedata().isAdmobEnable && !SubscriptionChecker.HasSupscription()) {
			// When isAdmobEnableTemp is false, the countdown is filled in at once from the current
			// span instead of waiting for the first tick.
			if (!GameData.GetSharedGamedata().isAdmobEnableTemp) {
				UpdateTime(GoogleMobileAdsDemoScript.instance.currentTimeSpan);
			}
		} else {
			DisablePanel();
		}
	}

	void Update() {
		UpdateButtonWatchAds ();
	}

	public void UpdateButtonWatchAds() {
		if (buttonWatchAds.gameObject.activeSelf) {
			bool isLoaded = GoogleMobileAdsDemoScript.instance.IsRewardAdsLoaded();
			buttonWatchAds.interactable = isLoaded;
			if (imgNotify) {
				imgNotify.gameObject.SetActive(isLoaded);
			}
		}
	}

	public void DisablePanel() {
		textMessage.text = "Ads removed!";
		UpdateUI(true);
	}

	void UpdateUI(bool showTextMessage) {
		// true shows only the message; false shows the watch button, the notify icon and the "will
		// be removed" text instead.
		buttonWatchAds.gameObject.SetActive(!showTextMessage);
		if (imgNotify) {
			imgNotify.gameObject.SetActive(!showTextMessage);
		}
		if (textWillBeRemoved) {
			textWillBeRemoved.gameObject.SetActive(!showTextMessage);
		}
		textMessage.gameObject.SetActive(showTextMessage);
	}

	public void WatchAds() {
		CanvasPopupConfirmWatchAds canvasRemoveAdsTemp = Instantiate(GlobalServices.shareInstance.canvasPopupWatchAdsTempPrefab).
			GetComponent<CanvasPopupConfirmWatchAds>();
		canvasRemoveAdsTemp.completedOneVideo = delegate() {
			if (textProgress) {
				textProgress.text = CanvasPopupConfirmWatchAds.GetTextCurrentProgress();
			}
		};

		// On confirmation, this sets the static viewAdsReward flag and requests one more reward
		// ad, disabling ads if that one is watched.
		canvasRemoveAdsTemp.popupSelection = delegate(bool confirmed) {
			if (confirmed) {
				viewAdsReward = true;

				GoogleMobileAdsDemoScript.instance.ShowRewardAds (delegate(bool onRewardVideoWatched) {
					if (onRewardVideoWatched) {
						GoogleMobileAdsDemoScript.instance.DisableAds ();
						UpdateStatus();
					}
				});
			}
		};

		FirebaseTracker.LogEvent(VersionConfig.PREFIX + "shop_watch_ads_temp_remove");
	}

	void UpdateTime(System.TimeSpan timeSpan) {
		if (buttonWatchAds.gameObject.activeSelf) {
			UpdateUI(true);
		}

		// A span of 1h 5m 3s prints "Ads will appear in 01h 05m 03s"; under an hour the hours are
		// dropped, as in "04m 09s".
		if (timeSpan.Hours > 0) {
			textMessage.text = string.Format("Ads will appear in {0:D2}h {1:D2}m {2:D2}s", timeSpan.Hours,
				timeSpan.Minutes, timeSpan.Seconds);
		} else {
			textMessage.text = string.Format("Ads will appear in {0:D2}m {1:D2}s", 
				timeSpan.Minutes, timeSpan.Seconds);
		}
	}

	void StopUpdateTime() {
		UpdateUI (false);
	}

	void UpdateStatus() {
	}

	void OnDestroy ()
	{
		GoogleMobileAdsDemoScript.instance.myUpdateRATempTimeDelegate -= UpdateTime;
		GoogleMobileAdsDemoScript.instance.myStopUpdateRATempTimeDelegate -= StopUpdateTime;
	}
}
