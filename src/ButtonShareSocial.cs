/*
 * A share button that checks that the Facebook or Twitter app is installed, then opens a native
 * share with a store link and hashtag, optionally with a game screenshot, and may grant a share
 * reward. Start sets the button's state from connectivity and reward availability; OnClick checks
 * the app, saves the next reward time in PlayerPrefs under keyTime, and then shares. This class
 * leaves keyTime unset, so a subclass must assign it in Awake, as ButtonShareTwitter does.
 * VersionConfig.SHARE_SOCIAL_LOCAL picks between a one-time reward that disables the button and a
 * repeating reward, timed by remote config, that only hides the count.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ButtonShareSocial : ButtonFunction {

 	/// <summary>
 	/// When false, CanReceiveShareSocialReward always returns false, so the button shares with no
 	/// reward and keeps no timer.
 	/// </summary>
 	public bool haveReward;

	public SocialType socialType;

    protected string keyTime;

    protected string key;

    protected Button btn;

    protected GameObject textNumContainer;

    Text textNum;

    int numEggs;

    /// <summary>
    /// Static, so it is shared by every share button; it is set when a rewarded share starts and is
    /// not cleared in this class.
    /// </summary>
    public static bool didShareSocial;

    /// <summary>
    /// Screenshot shares bypass the timer: they are always rewardable and never save a next reward
    /// time.
    /// </summary>
    public bool hasScreenshot;

    protected override void Awake()
    {
        base.Awake();
        // The first child is treated as the container of the reward count text, which Start and
        // OnClick hide.
        textNumContainer = transform.GetChild(0).gameObject;
        textNum = GetComponentInChildren<Text>();
        btn = GetComponent<Button>();
    }

    protected override void Start() {
    	// A button that is already disabled keeps that state and skips all setup.
    	if (!btn.interactable)
        { 
            return; 
        }

		// Offline, the button is disabled and the count is hidden, since sharing needs the
		// network.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			btn.transition = Selectable.Transition.ColorTint;
			btn.interactable = false;
            textNumContainer.SetActive(false);
        } else {
            if (haveReward) {
            	// In local mode the count is never shown and the button itself shows whether the
            	// one-time reward is left; in remote mode the button stays usable and only the
            	// "+N" label shows whether a reward is due.
            	if (VersionConfig.SHARE_SOCIAL_LOCAL) {
					textNumContainer.SetActive(false);
					btn.interactable = CanReceiveShareSocialReward();
            	} else {
            	 	if (CanReceiveShareSocialReward()) {
		                 textNum.text = "+" + FirebaseRemoteConfig.shareSocialReward;
					} else {
						textNumContainer.SetActive(false);
					}	
            	}
            }
	    }

    }
	private void Update () {

    }

    protected void ActiveButton(bool active) {
    	btn.interactable = active;
    }

	public override void OnClick() {
        base.OnClick();

        // This stops before any reward bookkeeping, so a missing app does not use up the reward.
        if (!CheckAppInstalled())
            return;

        // The next reward time is saved before sharing starts, so the reward counts as used
        // however the share ends.
        if (CanReceiveShareSocialReward()) {
            didShareSocial = true;
			// Save has received information			
			SetNextShareSocialRewardTime();
			
			if (VersionConfig.SHARE_SOCIAL_LOCAL) {
				btn.interactable = false;
			} else {
				textNumContainer.SetActive(false);
			}
        }
		// Continue share social because when receiving gift it still share	
		GlobalServices.shareInstance.canvasLoading.SetActive(true);
		// The loading canvas is raised and canShowInterstitial cleared on every click, rewarded or
		// not, before handing off to the native share.
		GlobalServices.shareInstance.canShowInterstitial = false;
        this.ShareSocialLink();
	}


    // Check to allow to get share social reward
    protected bool CanReceiveShareSocialReward() {
    	if (!haveReward) { // Check if this button has no reward => not available
    		return false;
    	}
    
    	if (hasScreenshot) {
    		return true;
    	}
    	
    	// Local mode is one-time: once keyTime exists the reward never comes back.
    	if (VersionConfig.SHARE_SOCIAL_LOCAL) {
    		return !PlayerPrefs.HasKey(keyTime);
    	} else {
    		if (!PlayerPrefs.HasKey(keyTime)) {
    		 	return true;
    		} else {
    			// Reads back the Int64 string written by SetNextShareSocialRewardTime through
    			// ToBinary.
    			DateTime nextRewardDate = 	DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(keyTime)));
    			DateTime newDate = DateTime.Now;
    			TimeSpan ts = nextRewardDate - newDate;
				// The reward is due once the saved date has passed, or when it lies further ahead
				// than the whole wait. For example, with a 1-day wait, a saved date at the next
				// midnight and the time now 18:00, ts is 6 hours, which is between 0 and 24, so
				// the result is false.
				if ((ts.TotalHours > FirebaseRemoteConfig.shareSocialRewardWaitTime * 24) ||
				 	ts.TotalHours < 0) {
						return true;
				}			
    		}
            return false;    		
    	}
    }

	// Set next time can receive share social
	protected void SetNextShareSocialRewardTime() {
		if (hasScreenshot) {
			return;
		}
		// The date is cut to midnight, so the reward returns at the start of a calendar day. For
		// example, at 15:00 with a 1-day wait, the next date is 00:00 of the following day.
		DateTime nextShowDate = DateTime.Now.AddDays(FirebaseRemoteConfig.shareSocialRewardWaitTime);
		DateTime newNextShowDate = new DateTime(nextShowDate.Year, nextShowDate.Month, nextShowDate.Day);
		PlayerPrefs.SetString(keyTime, newNextShowDate.ToBinary().ToString());
	}

	public bool CheckAppInstalled () {
		string appName = "Facebook";
		string target = "com.facebook.katana";
		// Any SocialType other than Twitter is treated as Facebook.
		if (socialType == SocialType.Twitter) {
			appName = "Twitter";
			target = "com.twitter.android";
		}
		string packageName, className;
		// NativeShare.FindTarget looks up the app by package name; if it is absent, an alert names
		// the app and the click is cancelled.
		if (!NativeShare.FindTarget(out packageName, out className, target))
        {
            TheNextFlow.UnityPlugins.MobileNativePopups.OpenAlertDialog(Application.productName,
            string.Format("Please install {0} to continue!", appName), "OK", () => { });
			return false;
        }
		return true;

	}

    public void ShareSocialLink() {
    	string target = "com.facebook.katana";
    	if (socialType == SocialType.Twitter) {
    		target = "com.twitter.android";
    	}

		// The share text is the app's store page, built from Application.identifier, with the
		// configured hashtag added.
		string subject = "https://play.google.com/store/apps/details?id=" + Application.identifier + "&hashtags=" + VersionConfig.SHARE_SOCIAL_HASHTAG;

		NativeShare share = new NativeShare ();

		share.SetTarget (target);

		if (hasScreenshot) {

			var currentSC = GlobalServices.shareInstance.screenshotCapturerSquare;
	        // When a hex game controller exists, the hex capturer is used instead of the square
	        // one.
	        if (GameControllerHex.instance)
	        {
	            currentSC = GlobalServices.shareInstance.screenshotCapturerHex;
	        }
	        // The capturer object is active only around LayoutAndCapture and is switched off again
	        // once the file is attached.
	        currentSC.gameObject.SetActive(true);			var path = currentSC.LayoutAndCapture();
	        share.AddFile(path);
	        currentSC.gameObject.SetActive(false);
			
		}
		share.SetText (subject);
		share.Share ();
    }

	public enum SocialType {
		Facebook,
		Twitter
	}

}
