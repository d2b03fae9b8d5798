/*
 * A toggle that shows whether ads are temporarily removed and opens the watch-ads popup when they
 * are not. isOn is the inverse of isAdmobEnableTemp. When on, it shows a countdown fed by the ads
 * script's delegates; when off, a notification icon pulses on a repeating tween. It hides itself
 * in daily mode, when ads are disabled, or when the player has a subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using DG.Tweening;

public class ToggleTurnOffAds : ButtonFunction {
	public static ToggleTurnOffAds instance;

	public Image imageOnOff;
	public Sprite spriteOn;
	public Sprite spriteOff;
	public Image imageNoti;
	public Text textTime;
	private bool isOn;

	Sequence seqNoti;

	// Use this for initialization
	protected override void Awake () {
		base.Awake ();
		instance = this;

		if (GameController.gameMode == GameController.GameMode.DailyMode) {
			gameObject.SetActive(false);
			// Returning here skips the delegate subscription, so the removals in OnDestroy are
			// no-ops.
			return;
		}

		GoogleMobileAdsDemoScript.instance.myUpdateRATempTimeDelegate += UpdateTime;
		GoogleMobileAdsDemoScript.instance.myStopUpdateRATempTimeDelegate += StopUpdateTime;
		CheckOnOff();
	}

	public static void DestroyInstance() {
		if (instance) {
			// Destroys only this component, not its GameObject.
			Destroy(instance);
		}
	}

	void CheckOnOff() {
		GameData config = GameData.GetSharedGamedata();
		if (!config.isAdmobEnable || SubscriptionChecker.HasSupscription()) {
			gameObject.SetActive(false);
		} else {
			UpdateOnOffState(!config.isAdmobEnableTemp);
		}
	}

	void UpdateOnOffState(bool isOnVal) {
		isOn = isOnVal;
		imageOnOff.gameObject.SetActive (!isOn);

		UpdateOnOffStateUIOnly(isOn);

		textTime.gameObject.SetActive (isOn);
		if (!isOn) {
			//notify im
			imageNoti.gameObject.SetActive(true);

			imageNoti.color = new Color(1, 1, 1, 0);
			if (seqNoti == null) {
				// The sequence is built once and then reused: fade in over 1 s, hold 3 s, fade out
				// over 1 s, wait 60 s, looping forever. Rewind(true) in the on branch resets it.
				seqNoti = DOTween.Sequence();
				seqNoti.Append(imageNoti.DOFade(1, 1))
						.AppendInterval(3)
							.Append(imageNoti.DOFade(0, 1))
							.AppendInterval(60)
						.SetLoops(-1);
			}

			seqNoti.Play();
		} else {
			imageNoti.gameObject.SetActive(false);

			if (seqNoti != null) {
				seqNoti.Rewind(true);
			}
		}
	}

	void UpdateOnOffStateUIOnly(bool isOnVal) {
		imageOnOff.sprite = isOnVal? spriteOn: spriteOff;
	}

	protected override void Start () {
	
	}

	void Update () {
	
	}

	public override void OnClick() {
		if (!isOn) {
			WatchAds();
		}
	}

	public void WatchAds() {
		// The on sprite is shown right away. A declined popup puts the off sprite back, and a
		// confirmed one re-reads the real state.
		UpdateOnOffStateUIOnly(true);
		Instantiate(GlobalServices.shareInstance.canvasPopupWatchAdsTempPrefab).
		GetComponent<CanvasPopupConfirmWatchAds>().popupSelection = delegate(bool confirmed) {
			if (confirmed) {
				CheckOnOff();
				FirebaseTracker.LogEvent(VersionConfig.PREFIX + "toggle_temp_remove_yes");
			} else {
				UpdateOnOffStateUIOnly(false);
				FirebaseTracker.LogEvent(VersionConfig.PREFIX + "toggle_temp_remove_no");
			}
		};

		FirebaseTracker.LogPressButton("toggle_remove_ads");
	}

	void UpdateTime(System.TimeSpan timeSpan) {
		if (timeSpan.Hours > 0) {
			textTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours,
				timeSpan.Minutes, timeSpan.Seconds);
		} else {
			textTime.text = string.Format("{0:D2}:{1:D2}", 
				timeSpan.Minutes, timeSpan.Seconds);
		}
	}

	void StopUpdateTime() {
		UpdateOnOffState(false);
	}

	void OnDestroy ()
	{
		if (seqNoti != null) {
			seqNoti.Kill();
		}
		GoogleMobileAdsDemoScript.instance.myUpdateRATempTimeDelegate -= UpdateTime;
		GoogleMobileAdsDemoScript.instance.myStopUpdateRATempTimeDelegate -= StopUpdateTime;
	}
}
