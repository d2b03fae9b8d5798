/*
 * Runs the reward screen after a daily-mode win. The player picks one gift button, a random number
 * of magic hats is revealed, and the player claims them once or doubled after a rewarded ad. The
 * flow goes ButtonClickReward, then its hop animation, then ShowReward, which shows the OK and
 * double-claim buttons only after its fly-back tween, so nHat is set before Claim can run. Claim
 * adds nHat to the shared GameData count, animates the hat into the counter and then calls
 * ClosePopup.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

public class CanvasGameOverWonDailyMode : CanvasGame
{
    public Text textMessage;
    public GameObject hatGift;
    public Image[] hatGiftHalos;
    public Text textNumHat, textNumHatCurrent;
    public Button[] giftButtons;
    public Button buttonOK, buttonClaimX2;

    /// <summary>
    /// Null until a gift is picked. ButtonClickReward uses it to ignore further taps, and
    /// ShowReward and Claim place the hat from it.
    /// </summary>
    private Button selectedButton;
    protected int nHat;
    int oldNumHat;

    public override void Start()
    {
        base.Start();

        // Read before any claim, so the counter shows the total without this reward.
        oldNumHat = GameData.GetSharedGamedata().numMagicHat;
        textNumHatCurrent.text = " x " + oldNumHat.ToString();
    }

    private void Update()
    {
        // Screens with no double-claim button are skipped. The state is re-read every frame, so
        // the button becomes pressable as soon as a rewarded ad finishes loading.
        if (buttonClaimX2 && buttonClaimX2.IsActive())
        {
            buttonClaimX2.interactable = GoogleMobileAdsDemoScript.instance.IsRewardAdsLoaded();
            if (!buttonClaimX2.interactable)
            {
                buttonClaimX2.transition = UnityEngine.UI.Selectable.Transition.ColorTint;
            }
            else
            {
                buttonClaimX2.transition = UnityEngine.UI.Selectable.Transition.SpriteSwap;
            }
        }
    }

    public override void DidShowPanelMain()
    {
        base.DidShowPanelMain();

        GameData sharedGameData = GameData.GetSharedGamedata();
        if (sharedGameData.isAdmobEnable && sharedGameData.isAdmobEnableTemp && !SubscriptionChecker.HasSupscription())
        {
            // Random.Range with int arguments excludes the max, so rand is 1..100. With
            // intersEndPercent 30, rolls 1–30 show the ad, about 30% of wins.
            int rand = Random.Range(1, 101);
            if (rand <= FirebaseRemoteConfig.intersEndPercent)
            {
                GlobalServices.shareInstance.admob.ShowInterstitial();
            }
        }
    }

    public void ButtonClickReward(int i)
    {
        // Only the first pick counts; later taps return before any sound or animation.
        if (selectedButton != null)
        {
            return;
        }

        AudioManager.PlaySound(AudioManager.Instance().decide);

        for (int j = 0; j < giftButtons.Length; j++)
        {
            if (j != i)
            {
                Button b = giftButtons[j];
                Color tempColor = b.image.color;
                tempColor.a = 100f / 255;
                b.image.color = tempColor;

                SpriteState spriteState = b.spriteState;
                // Setting the disabled sprite to the current one keeps the dimmed gift's look once
                // interactable is turned off below.
                spriteState.disabledSprite = b.image.sprite;
                b.spriteState = spriteState;

                b.interactable = false;
            }
        }

        selectedButton = giftButtons[i];
        // Both targets come from the start position, so the gift rises 25 units and then drops to
        // 50 below where it began.
        Vector3 upPos = selectedButton.transform.position;
        upPos.y += 25;
        Vector3 downPos = selectedButton.transform.position;
        downPos.y -= 50;

        Sequence animSequence = DOTween.Sequence();
        animSequence.Append(selectedButton.transform.DOMove(upPos, 0.2f));
        animSequence.Append(selectedButton.transform.DOMove(downPos, 0.3f));
        // The -30, +60 and -30 local rotations add up to zero, a shake that ends at the starting
        // angle. The whole sequence lasts 1.1 s before ShowReward runs.
        animSequence.Append(selectedButton.transform.DORotate(new Vector3(0, 0, -30), 0.1f, RotateMode.LocalAxisAdd));
        animSequence.Append(selectedButton.transform.DORotate(new Vector3(0, 0, 60), 0.2f, RotateMode.LocalAxisAdd));
        animSequence.Append(selectedButton.transform.DORotate(new Vector3(0, 0, -30), 0.1f, RotateMode.LocalAxisAdd));
        animSequence.AppendInterval(0.2f);
        animSequence.OnComplete(ShowReward);
        animSequence.Play();
    }

    public void PlaySoundOpenReward()
    {
        AudioManager.PlaySound(AudioManager.Instance().newBonus);
    }

    private void ShowReward()
    {
        // The max is raised by one because the int Random.Range excludes it: min 1 and max 3 give
        // 1, 2 or 3.
        nHat = UnityEngine.Random.Range(FirebaseRemoteConfig.magicHatMinRewardDaily, FirebaseRemoteConfig.magicHatMaxRewardDaily + 1); ;
        textNumHat.text = "+" + nHat;
        textMessage.gameObject.SetActive(false);
        selectedButton.interactable = false;

        Vector3 pos = hatGift.transform.position;
        hatGift.SetActive(true);
        hatGift.transform.position = selectedButton.transform.position;
        Vector3 orgScale = hatGift.transform.localScale;
        hatGift.transform.localScale = Vector3.zero;
        hatGift.transform.DOScale(orgScale, 0.4f);

        Sequence animSeq = DOTween.Sequence();
        animSeq.Append(hatGift.transform.DOMove(selectedButton.transform.position + new Vector3(0, 100), 0.2f));
        animSeq.Append(hatGift.transform.DOMove(selectedButton.transform.position, 0.2f));
        animSeq.AppendInterval(0.5f);

        // The OK and double-claim buttons appear only when the hat is back at its saved spot,
        // after nHat has been set above.
        animSeq.Append(hatGift.transform.DOMove(pos, 0.2f).SetEase(Ease.InBack).OnComplete(() =>
            {
                buttonOK.gameObject.SetActive(true);

                if (buttonClaimX2)
                {
                    buttonClaimX2.gameObject.SetActive(true);
                }
            }));

        animSeq.AppendInterval(0.1f);
        animSeq.AppendCallback(HideHatGiftHalos);
        animSeq.Play();

        AudioManager.PlaySound(AudioManager.Instance().newMagicHat);
    }

    void ShowHatGiftHalos()
    {
        foreach (Image halo in hatGiftHalos)
        {
            halo.DOFade(1, 0.5f);
        }
    }

    void HideHatGiftHalos()
    {
        foreach (Image halo in hatGiftHalos)
        {
            halo.DOFade(0, 0.5f);
        }
    }

    void UpdateNumHatCurrent()
    {

    }

    public void ButtonClaimX2()
    {
        // The popup's popupSelection callback receives whether the player agreed. Only an agreed
        // and fully watched ad leads to a doubled claim.
        GameObject goPopup = Instantiate(GlobalServices.shareInstance.canvasPopupWatchAdsX2Prefab);
        CanvasPopupConfirm popupConfirm = goPopup.GetComponent<CanvasPopupConfirm>();
        popupConfirm.popupSelection = delegate (bool confirmed)
        {
            if (confirmed)
            {
                GoogleMobileAdsDemoScript.instance.ShowRewardAds(delegate (bool onRewardVideoWatched)
                {
                    if (onRewardVideoWatched)
                    {
                        Claim(x2: true);
                    }
                });
            }
        };

        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "daily_won_claimx2");
    }

    public void ButtonOK()
    {
        Claim(false);
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "daily_won_claim");
    }

    public void Claim(bool x2)
    {
        DOTween.Kill("HatScale");

        AudioManager.PlaySound(AudioManager.Instance().happyWin);
        // Both claim buttons are hidden first, so the reward cannot be claimed twice while the
        // animation runs.
        buttonOK.gameObject.SetActive(false);
        if (buttonClaimX2)
        {
            buttonClaimX2.gameObject.SetActive(false);
        }

        Sequence mySq = DOTween.Sequence();
        int loopCount = 1;
        float timeTween = 0.7f;
        if (x2)
        {
            nHat *= 2;
        }

        // The hats are saved to the shared count before the animation starts. The on-screen
        // counters are refreshed only when the hat reaches them.
        GameData.GetSharedGamedata().numMagicHat += nHat;
        textNumHat.text = "+" + nHat;

        // From() makes the text start at 2.5 scale and shrink to its current size over 0.7 s; a
        // loop count of 1 plays it once.
        mySq.Append(textNumHat.transform.DOScale(2.5f, timeTween).From().SetLoops(loopCount, LoopType.Yoyo).OnComplete(() =>
        {
            hatGift.transform.DOScale(0.5f, 0.7f).SetDelay(0.5f);
        }));
        mySq.AppendInterval(0.5f);
        Vector3 pos = TextMagicHat.instance.transform.position;

        mySq.Append(hatGift.transform.DOMove(pos, 0.5f).OnComplete(() =>
        {
            // Every TextMagicHat in the scene reloads its text, so all counters show the new
            // total.
            TextMagicHat[] textMagicHats = FindObjectsOfType<TextMagicHat>();
            foreach (TextMagicHat t in textMagicHats)
            {
                t.UpdateText();
            }

            TextMagicHat.instance.transform.parent.transform.DOScale(0.8f, 0.5f).From().SetLoops(1, LoopType.Yoyo);

            hatGift.SetActive(false);

            AudioManager.PlaySound(AudioManager.Instance().getCoins);

        }));

        mySq.AppendCallback(() =>
        {
            ClosePopup();
        });
    }

    /// <summary>
    /// Virtual so a subclass can replace the exit; here it loads MainMenuScene.
    /// </summary>
    public virtual void ClosePopup()
    {
        GlobalServices.shareInstance.ChangeScene("MainMenuScene");
    }
}
