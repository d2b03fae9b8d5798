/*
 * Button that shows a rewarded ad and grants a random number of magic hats, fixed and displayed
 * when the button wakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonWatchRewardAds : ButtonFunction {
    public Text textNumHat;

    int       numHat;
    
    protected override void Awake()
    {
        base.Awake();
        // When no rewarded ad is loaded yet, the whole object is deactivated instead.
        if (GoogleMobileAdsDemoScript.instance.IsRewardAdsLoaded())
        {
            button.interactable = true;
            // Random.Range with ints excludes its maximum, so the +1 makes the maximum reachable:
            // min 1, max 3 yields 1, 2 or 3.
            numHat = Random.Range(FirebaseRemoteConfig.magicHatMinReward, FirebaseRemoteConfig.magicHatMaxReward + 1);
            // gift image
            if(textNumHat)
            {
                textNumHat.text = "+" + numHat;
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    protected override void Start()
    {
        base.Start();
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }

    public override void OnClick()
    {
        // Hats are added only when the callback reports a watched video; the button is disabled
        // right away without waiting for it.
        GoogleMobileAdsDemoScript.instance.ShowRewardAds(delegate(bool onRewardVideoWatched)
        {
            if (onRewardVideoWatched)
            {
                GlobalServices.shareInstance.AddRewardedMagicHats(numHat);
            }

        });

        // disable the button
        button.interactable = false;

        base.OnClick();
    }
}
