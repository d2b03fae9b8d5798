/*
 * Backs the settings and share buttons: it toggles sound, music and the day or night theme in the
 * shared game data, keeps the button sprites in step, and runs Facebook and Twitter sharing with a
 * limit on how often a share earns its reward. Start finds the reward badge under each share
 * button, registers with the notification center, and refreshes every control once through
 * UpdateWithNewGameData. The reward limit is stored in PlayerPrefs under one key per network. In
 * local-share mode each network rewards once ever and its button is disabled after that. Otherwise
 * a reward is allowed once per calendar day and a "+N" badge shows while one is available.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TheNextFlow.UnityPlugins;

public class SoundMusicToogle : MonoBehaviour
{
    //button sprite
    public Sprite spriteSoundOn;
    public Sprite spriteSoundOnHover;
    public Sprite spriteSoundOff;
    public Sprite spriteSoundOffHover;
    public Sprite spriteMusicOn;
    public Sprite spriteMusicOnHover;
    public Sprite spriteMusicOff;
    public Sprite spriteMusicOffHover;
    public Sprite spriteDay;
    public Sprite spriteDayHover;
    public Sprite spriteNight;
    public Sprite spriteNightHover;

    public Image imgButtonToogleMusic;
    public Image imgButtonToogleSound;
    public Image imgButtonToogleDayNight;

    public Button buttonFb;
    public Button buttonTwitter;

    /// <summary>
    /// The badge object is the share button's first child, and its number is the child named
    /// "Text"; both stay null when the button is unassigned.
    /// </summary>
    Text textNumHatFb;
    Text textNumHatTwitter;
    GameObject hatFb;
    GameObject hatTwitter;

    /// <summary>
    /// Forwards to ButtonShareSocial.didShareSocial, so both classes read and write one flag.
    /// </summary>
    public static bool didShareSocial { get { return ButtonShareSocial.didShareSocial; } set { ButtonShareSocial.didShareSocial = value; } }

    // Use this for initialization
    void Start()
    {
        if (buttonFb)
        {
            hatFb = buttonFb.transform.GetChild(0).gameObject;
            textNumHatFb = hatFb.transform.Find("Text").GetComponent<Text>();
        }
        if (buttonTwitter)
        {
            hatTwitter = buttonTwitter.transform.GetChild(0).gameObject;
            textNumHatTwitter = hatTwitter.transform.Find("Text").GetComponent<Text>();
        }

        // Removed again in OnDestroy, so this object does not stay registered after it is
        // destroyed.
        NotificationCenter.DefaultCenter.AddObserver(this, GlobalServices.UpdateNotificationID);

        UpdateWithNewGameData();
    }

    /// <summary>
    /// PlayerPrefs keys holding, per network, the earliest time of the next reward as a DateTime
    /// binary value written as a string.
    /// </summary>
    string keyTimeFb = "share_fb_time";
    string keyTimeTwitter = "share_twitter_time";

    private bool CanReceiveShareSocialReward(string keyTime)
    {
        if (VersionConfig.SHARE_SOCIAL_LOCAL)
        {
            // In local-share mode any stored key means the single reward has already been used.
            return !PlayerPrefs.HasKey(keyTime);
        }

        if (!PlayerPrefs.HasKey(keyTime))
        {
            return true;
        }
        DateTime time = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(keyTime)));
        DateTime now = DateTime.Now;
        // Stored time minus now; with tomorrow's midnight stored and the clock at 18:00 the span
        // is 6 hours, so no reward is given. Past midnight the span turns negative and a reward is
        // given again; a span over 24 hours, as when the clock is set back, also allows one.
        TimeSpan span = time - now;
        if (span.TotalHours > 24 || span.TotalHours < 0)
        {
            return true;
        }
        return false;
    }

    private void SetNextShareSocialRewardTime(string keyTime)
    {
        // next valid time
        DateTime nowAddDay = System.DateTime.Now.AddDays(1);//now day + 1
        // Truncates to midnight, so the next reward opens at the start of the following local day,
        // not 24 hours after the share.
        DateTime nextDay = new DateTime(nowAddDay.Year, nowAddDay.Month, nowAddDay.Day);
        PlayerPrefs.SetString(keyTime, nextDay.ToBinary().ToString());
    }

    private void UpdateWithNewGameData()
    {
        UpdateSoundButton();
        UpdateMusicButton();
        UpdateDayNightButton();

        GameData data = GameData.GetSharedGamedata();

        //Update sound of Background
        AudioManager.AudioSourceBackground().enabled = !data.isMusicOff;
        AudioManager.AudioSource().enabled = !data.isSoundOff;

        //text hat Facebook
        if (hatFb != null)
        {
            if (VersionConfig.SHARE_SOCIAL_LOCAL) 
            {
                // Local mode never shows the badge and only disables the button once the reward is
                // used.
                hatFb.SetActive(false);
                buttonFb.interactable = CanReceiveShareSocialReward(keyTimeFb);
            }
            else if (CanReceiveShareSocialReward(keyTimeFb))
            {
                // The amount comes from remote config. This branch updates the text but does not
                // reactivate a badge hidden earlier.
                textNumHatFb.text = "+" + FirebaseRemoteConfig.shareSocialReward;
            }
            else
            {
                hatFb.SetActive(false);
            }
        }

        //text hat Twitter
        if (hatTwitter != null)
        {
            if (VersionConfig.SHARE_SOCIAL_LOCAL) 
            {
                hatTwitter.SetActive(false);
                buttonTwitter.interactable = CanReceiveShareSocialReward(keyTimeTwitter);
            }
            else if (CanReceiveShareSocialReward(keyTimeTwitter))
            {
                textNumHatTwitter.text = "+" + FirebaseRemoteConfig.shareSocialReward;
            }
            else
            {
                hatTwitter.SetActive(false);
            }
        }
    }

    public void ToogleSound()
    {
        GameData data = GameData.GetSharedGamedata();
        data.isSoundOff = !data.isSoundOff;
        AudioManager.UpdateSound();
        UpdateSoundButton();
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "pause_click_toggle_sound");
        FirebaseTracker.LogPressButton("toggle_sound");

        // Each toggle writes the settings to cloud save right away; the day or night toggle below
        // does not.
        GPG_CloudSaveSystem.Instance.SaveToCloud();
    }

    public void ToogleMusic()
    {
        GameData data = GameData.GetSharedGamedata();
        data.isMusicOff = !data.isMusicOff;
        AudioManager.UpdateMusic();
        UpdateMusicButton();
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "pause_click_toggle_music");
        FirebaseTracker.LogPressButton("toggle_music");

        GPG_CloudSaveSystem.Instance.SaveToCloud();
    }

    public void ToogleDayNight()
    {
        ThemeModeController.ToggleIsDayMode();
        ThemeModeController.UpdateThemMode();
        UpdateDayNightButton();
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "pause_click_toggle_day_night");
        FirebaseTracker.LogPressButton("toggle_day_night");
    }

    public void ShareFacebook(string hashtag)
    {
        //get reward
        if (CanReceiveShareSocialReward(keyTimeFb))
        {
            // The reward state is updated before sharing, and the share itself happens whether or
            // not a reward was due.
            didShareSocial = true;
            SetNextShareSocialRewardTime(keyTimeFb);
            //update toggle gui
            if (VersionConfig.SHARE_SOCIAL_LOCAL) 
            {
                buttonFb.interactable = false;
            }
            else
            {
                // Outside local mode the button stays usable and only the badge is hidden.
                hatFb.SetActive(false);
            }
        }
        ShareSocial(true, hashtag);

        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "share_facebook");
        FirebaseTracker.LogPressButton("share_fb");
    }

    public void ShareTwitter(string hashtag)
    {
        //get reward
        if (CanReceiveShareSocialReward(keyTimeTwitter))
        {
            didShareSocial = true;
            SetNextShareSocialRewardTime(keyTimeTwitter);
            //update toggle gui
            if (VersionConfig.SHARE_SOCIAL_LOCAL)
            {
                buttonTwitter.interactable = false;
            }
            else
            {
                hatTwitter.SetActive(false);
            }
        }
        ShareSocial(false, hashtag);
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "share_twitter");
        FirebaseTracker.LogPressButton("share_twitter");
    }

    public void UpdateSoundButton()
    {
        GameData data = GameData.GetSharedGamedata();

        Image imgButton = imgButtonToogleSound;
        if (imgButton == null)
        {
            return;
        }

        // The Button is taken from the same object as the Image, so both must sit on one
        // GameObject.
        Button btn = imgButton.gameObject.GetComponent<Button>();

        if (data.isSoundOff)
        {
            imgButton.sprite = spriteSoundOff;
        }
        else
        {
            imgButton.sprite = spriteSoundOn;
        }

        // Pressed sprites matter only for sprite-swap transitions; other transition types keep
        // their settings.
        if (btn.transition == Selectable.Transition.SpriteSwap)
        {
            // SpriteState is a struct, so it is copied, changed and assigned back for the button
            // to see the new value.
            SpriteState newSpriteState = btn.spriteState;
            if (data.isSoundOff)
            {
                newSpriteState.pressedSprite = spriteSoundOffHover;
            }
            else
            {
                newSpriteState.pressedSprite = spriteSoundOnHover;
            }
            btn.spriteState = newSpriteState;
        }
    }

    public void UpdateMusicButton()
    {
        GameData data = GameData.GetSharedGamedata();

        Image imgButton = imgButtonToogleMusic;
        if (imgButton == null)
        {
            return;
        }

        Button btn = imgButton.gameObject.GetComponent<Button>();

        if (data.isMusicOff)
        {
            imgButton.sprite = spriteMusicOff;
        }
        else
        {
            imgButton.sprite = spriteMusicOn;
        }

        if (btn.transition == Selectable.Transition.SpriteSwap)
        {
            SpriteState newSpriteState = btn.spriteState;
            if (data.isMusicOff)
            {
                newSpriteState.pressedSprite = spriteMusicOffHover;
            }
            else
            {
                newSpriteState.pressedSprite = spriteMusicOnHover;
            }
            btn.spriteState = newSpriteState;
        }
    }

    public void UpdateDayNightButton()
    {
        Image imgButton = imgButtonToogleDayNight;
        if (imgButton)
        {
            Button btn = imgButton.gameObject.GetComponent<Button>();

            if (ThemeModeController.IsDayMode())
            {
                imgButton.sprite = spriteDay;
                if (btn.transition == Selectable.Transition.SpriteSwap)
                {
                    SpriteState newSpriteState = btn.spriteState;
                    newSpriteState.pressedSprite = spriteDayHover;
                    btn.spriteState = newSpriteState;
                }
            }
            else
            {
                imgButton.sprite = spriteNight;
                if (btn.transition == Selectable.Transition.SpriteSwap)
                {
                    SpriteState newSpriteState = btn.spriteState;
                    newSpriteState.pressedSprite = spriteNightHover;
                    btn.spriteState = newSpriteState;
                }
            }

            //change background
            if (GameController.instance != null)
            {
                GameController.instance.UpdateSkin();
            }

            if (GameControllerHex.instance != null)
            {
                GameControllerHex.instance.UpdateSkin();
            }
        }
    }

    public static void ShareSocial(bool isFacebook, string hashtag)
    {
        string prefix = "https://www.facebook.com/sharer/sharer.php?u=";
        // The Android package targeted when the app is installed; the URL prefix is used in the
        // browser fallback.
        string packageName = "com.facebook.katana";
        if (!isFacebook)
        {
            prefix = "https://twitter.com/intent/tweet?text=";
            packageName = "com.twitter.android";
        }

        // Shared text is the store page for this app with the hashtag appended; it is passed as
        // is, without URL encoding.
        string textEncode = "https://play.google.com/store/apps/details?id=" + Application.identifier + "&hashtags=" + hashtag;

        bool isAppInstalled = Utilities.IsAppInstalled(packageName);

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

        // With the app installed, a plain-text send intent limited to that package is started from
        // the current Unity activity; otherwise the network's web share page opens with the text
        // appended.
        if (isAppInstalled)
        {
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), textEncode);
            intentObject.Call<AndroidJavaObject>("setPackage", packageName);

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", intentObject);
        }
        else
        {
            Application.OpenURL(prefix + textEncode);
        }
    }

    void Update()
    {

    }
    void OnDestroy()
    {
        // The check lets this run during shutdown, after the notification center may already be
        // destroyed.
        if (NotificationCenter.DefaultCenter)
        {
            NotificationCenter.DefaultCenter.RemoveObserver(this, GlobalServices.UpdateNotificationID);
        }
    }
}
