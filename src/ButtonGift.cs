/*
 * Drives a free-gift button whose next-available time is stored in PlayerPrefs as a DateTime
 * binary value in string form. Start loads that time, or stores the current time on the first run,
 * then starts a once-per-second check. The check shows either a countdown or the ready state, and
 * cancels itself once the gift is ready. ReceiveGift grants the free magic hats and restarts the
 * timer; during the countdown it instead offers a reward video for a random number of hats.
 * Resuming the app restarts the check if it had stopped.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ButtonGift : MonoBehaviour
{
	public static string keyTime = "gift_time_next";
	
	public Button button;

	public Image imageGift;
	public Text textCountdown;
	public Image imageWatchVideo;
	public Image imageHaveGiftNoti;

	public Sprite spriteButtonGiftNormal;
	public Sprite spriteButtonGiftNormalHover;
	public Sprite spriteButtonGiftDisable;
	private DateTime nextGiftTime;

	Selectable.Transition startTransition;
	// Use this for initialization
	void Start()
	{
		if (PlayerPrefs.HasKey(keyTime))
		{
			nextGiftTime = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(keyTime)));
			InvokeRepeating("UpdateDailyModeCountDown", 0f, 1f);
		}
		else
		{
			// With no saved time, the next gift time is set to now, so the first checks find it
			// reached and the gift shows as available.
			nextGiftTime = DateTime.Now;
			PlayerPrefs.SetString(keyTime, nextGiftTime.ToBinary().ToString());
			InvokeRepeating("UpdateDailyModeCountDown", 0f, 1f);
		}
		startTransition = button.transition;

	}

    public void ReceiveGift()
    {
	    // The countdown text is shown until the gift is available; during it a tap offers the
	    // video (the button takes taps then only while an ad is loaded).
	    if (textCountdown.gameObject.activeSelf)
	    {
		    imageWatchVideo.gameObject.SetActive(false);
		    // The int Range upper bound is exclusive, hence the +1: with min 1 and max 3 the
		    // reward is 1, 2 or 3, fixed before the video starts.
		    int numHat = UnityEngine.Random.Range(FirebaseRemoteConfig.magicHatMinReward, FirebaseRemoteConfig.magicHatMaxReward + 1);
		    GoogleMobileAdsDemoScript.instance.ShowRewardAds((bool onRewardVideoWatched) =>
		    {
			    if (onRewardVideoWatched)
			    {
				    GlobalServices.shareInstance.AddRewardedMagicHats(numHat);
			    }
		    });
	    }
	    else
	    {
		    nextGiftTime = DateTime.Now;
		    nextGiftTime = nextGiftTime.AddHours(FirebaseRemoteConfig.freeGiftTime);
		    PlayerPrefs.SetString(keyTime, nextGiftTime.ToBinary().ToString());
		    InvokeRepeating("UpdateDailyModeCountDown", 0f, 1f);
		    GlobalServices.shareInstance.AddRewardedMagicHats(FirebaseRemoteConfig.freeGiftValue);
		    FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "home_click_free_gift");
		    FirebaseTracker.LogPressButton("free_gift");
	    }
    }

	private void UpdateDailyModeCountDown()
	{
		DateTime now = DateTime.Now;
		TimeSpan timeSpan = nextGiftTime - now;
		// The gift counts as ready once its time has passed, and also when that time lies a full
		// period or more ahead. Example: with freeGiftTime 4 and 1 h 30 min left, the countdown
		// reads 01:30:00.
		if ((timeSpan.TotalHours >= FirebaseRemoteConfig.freeGiftTime) || (timeSpan.TotalHours < 0))
		{
			button.interactable = true;
			if (imageGift)
			{
				imageGift.gameObject.SetActive(true);
			}
			textCountdown.gameObject.SetActive(false);

			if (IsInvoking("UpdateDailyModeCountDown"))
				CancelInvoke("UpdateDailyModeCountDown");

			imageHaveGiftNoti.gameObject.SetActive(true);
			imageWatchVideo.gameObject.SetActive(false);
			
			// Sprite swapping is restored only if the button started with it. The countdown branch
			// below switches to ColorTint and sets the disabled colour equal to the normal colour,
			// so the button does not look dimmed while it cannot be pressed.
			if (startTransition == Selectable.Transition.SpriteSwap)
			{
				button.image.sprite = spriteButtonGiftNormal;
				button.transition = Selectable.Transition.SpriteSwap;
				SpriteState spriteState = button.spriteState;
				spriteState.pressedSprite = spriteButtonGiftNormalHover;
				button.spriteState = spriteState;
			}
		}
		else
		{
			if (imageGift)
			{
				imageGift.gameObject.SetActive(false);
			}
			textCountdown.gameObject.SetActive(true);
			textCountdown.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
			
			if (GoogleMobileAdsDemoScript.instance.IsRewardAdsLoaded())
			{
				button.interactable = true;
				imageHaveGiftNoti.gameObject.SetActive(false);
				imageWatchVideo.gameObject.SetActive(true);
			}
			else
			{
				button.interactable = false;
				imageHaveGiftNoti.gameObject.SetActive(false);
				imageWatchVideo.gameObject.SetActive(false);
			}

			if (button.transition != Selectable.Transition.ColorTint)
			{
				button.image.sprite = spriteButtonGiftDisable;
				button.transition = Selectable.Transition.ColorTint;
				ColorBlock colorBlock = button.colors;
				colorBlock.disabledColor = colorBlock.normalColor;
				button.colors = colorBlock;
			}
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus && !this.IsInvoking("UpdateDailyModeCountDown"))
		{
			this.InvokeRepeating("UpdateDailyModeCountDown", 0f, 1f);
		}
	}

	// Update is called once per frame
	void Update()
	{

	}
}
