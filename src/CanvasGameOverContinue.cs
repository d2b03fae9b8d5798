/*
 * Continue offer shown when a game ends: the player may continue with a magic hat or a rewarded
 * video, or decline. Awake hides the controller's item canvas, and DidHidePanelMain restores it.
 * Start picks which continue button shows from the static useHat, or hides the continue panel when
 * canContinue is off. Declining or a failed video ends the game and slides the game over panel in
 * while the continue panel slides out. A hat or a watched video sets autoUseMagicHat, so after the
 * slide-out the game resumes and one hat is used.
 */
using UnityEngine;

using UnityEngine.UI;



using DG.Tweening;






public class CanvasGameOverContinue : CanvasGameOver
{
	/// <summary>
	/// Must be chosen before the popup starts. Start copies it to showAds, so it also turns on the
	/// inherited interstitial chance.
	/// </summary>
	public static bool useHat = false;
	private bool autoUseMagicHat = false;
	public GameObject panelScoreboard;
	public GameObject panelContinue;
	public GameObject panelGameOver;

	public bool isWin;


    public bool canContinue = true;



    /// <summary>
    /// Event name prefix that includes the board type, built in Awake before base.Awake.
    /// </summary>
    private string firebaseString;


    public Button buttonHomeTop;
    public Button buttonRate;
    public Button buttonSelectMode;

    public Button buttonHat;
    public Button buttonVideo;
    public Button buttonNo;

    private Button buttonContinue;

    public GameObject bannerTop;
    public Image bannerTopBgr;
    public Image bannerTopSlide1;
    public Image bannerTopSlide2;

    protected override void Awake()
    {
        firebaseString = VersionConfig.PREFIX + (GameData.GetSharedGamedata().isHex ? "cv_gov_hex_cont_" : "cv_gov_square_cont_");

        GetComponent<Canvas>().worldCamera = Camera.main;
		if (GameData.GetSharedGamedata().isHex)
        {
			GameControllerHex.instance.canvasItems.gameObject.SetActive(false);
		}
        else
        {
			GameController.instance.canvasItems.gameObject.SetActive(false);
		}
		base.Awake();
    }

    public override void Start()
    {
        showAds = useHat;
        base.Start();
        // Cleared after base.Start and before the slide-in ends, so UpdateUI skips the game over
        // sound.
        playGameOverSound = false;
		if (GameController.instance != null && GameController.gameMode == GameController.GameMode.DoubleCross)
        {
			if (buttonSelectMode)
			{
				buttonSelectMode.transition = Selectable.Transition.ColorTint;
				buttonSelectMode.interactable = false;
			}
		}
		// Without a continue, the game over panel stays where it is and no continue button is
		// chosen.
		if (!canContinue)
		{
			panelContinue.gameObject.SetActive(false);
			FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "cv_game_over");
			return;
		}
		if (useHat)
        {
            buttonContinue = buttonHat;
            buttonVideo.gameObject.SetActive(false);
        }
        else
        {
            buttonContinue = buttonVideo;
            buttonHat.gameObject.SetActive(false);
        }

		// Parks the game over panel off to the left; ShowGameOverPanel tweens it to x 0.
		panelGameOver.transform.position = new Vector3(-7f, panelGameOver.transform.position.y);

		FirebaseTracker.LogEvent("continue_ask");
		FirebaseTracker.LogEventOldFirebase(firebaseString + (useHat ? "hat" : "ad"));
    }
    

    // Update is called once per frame
    void Update () {
	
	}

	public override void DidShowPanelMain()
	{
		base.DidShowPanelMain();
		// The pause comes after the score UI update and the ad check in the base method.
		PauseGame();
	}

	public override void DidHidePanelMain()
	{
		if (GameData.GetSharedGamedata().isHex)
		{
			GameControllerHex.instance.canvasItems.gameObject.SetActive(true);
		}
		else
		{
			GameController.instance.canvasItems.gameObject.SetActive(true);
		}
		base.DidHidePanelMain();
		// Destroy is deferred to the end of the frame, so the controller calls below still run.
		if (autoUseMagicHat)
		{
			ResumeGame();
			if (GameData.GetSharedGamedata().isHex)
			{
				GameControllerHex.instance.AutoUseOneMagicHat();
			}
			else
			{
				GameController.instance.AutoUseOneMagicHat();
			}
		}
	}

	public void ButtonNo()
    {
        if (GameData.GetSharedGamedata().isHex)
        {
			// Ends the game; the second argument is true only on the video path.
			GameControllerHex.instance.GameOver(false, !useHat, false);
		}
        else
        {
			GameController.instance.GameOver(false, !useHat, false, false);
		}
		

		ShowGameOverPanel();

		FirebaseTracker.LogEventOldFirebase(firebaseString + "select_no");
		FirebaseTracker.LogEvent("continue_no");
	}

	private void ShowGameOverPanel()
    {
        if (!GlobalServices.DidRate())
        {
            buttonHomeTop.gameObject.SetActive(true);
            buttonRate.gameObject.SetActive(true);
        }
		// On the video path the end interstitial gets the same percent roll as in CanvasGameOver;
		// on the hat path no ad is tried here.
		panelGameOver.transform.DOMoveX(0, 0.5f).onComplete = delegate
        {
            if (!useHat)
            {
                GameData gameData = GameData.GetSharedGamedata();
                if (gameData.isAdmobEnable && gameData.isAdmobEnableTemp && !SubscriptionChecker.HasSupscription() && UnityEngine.Random.Range(1, 101) <= FirebaseRemoteConfig.intersEndPercent)
                {
                    GoogleMobileAdsDemoScript.instance.ShowInterstitial();
                }
            }
        };
		panelContinue.transform.DOMoveX(7f, 0.5f);
    }

	private void DisablePanelContinue()
    {
		// Turns on a child named PanelDisable if present; a missing child is ignored.
		Transform panel = panelContinue.transform.Find("PanelDisable");
		if (panel)
        {
			panel.gameObject.SetActive(true);
        }
    }

	public void ButtonUseMagicHat()
    {
		// Read in DidHidePanelMain once the slide-out finishes, to resume play and use one hat.
		autoUseMagicHat = true;
		if (GameData.GetSharedGamedata().isHex)
		{
			GameControllerHex.instance.didUseHat = true;
		}
		else
		{
			GameController.instance.didUseHat = true;
		}

		DisablePanelContinue();
		HidePanelMain();

		FirebaseTracker.LogEventOldFirebase(firebaseString + "use_hat");
		FirebaseTracker.LogEvent("continue_by_magichat");
    }
	public void ButtonWatchVideo()
	{
		DisablePanelContinue();
		
		GoogleMobileAdsDemoScript ad = GlobalServices.shareInstance.admob;
		GoogleMobileAdsDemoScript.instance.ShowRewardAds(delegate (bool onRewardVideoWatched)
		{
			if (onRewardVideoWatched)
			{
				autoUseMagicHat = true;
				if (GameData.GetSharedGamedata().isHex)
				{
					GameControllerHex.instance.didWatchAd = true;
				}
				else
				{
					GameController.instance.didWatchAd = true;
				}
				// Invoke by name works for this MonoBehaviour's own methods, private ones
				// included, and runs them after half a second.
				Invoke("HidePanelMain", 0.5f);

				FirebaseTracker.LogEventOldFirebase(firebaseString + "ad_success");
			}
			else
			{
				// No reward, no continue: the game ends as with ButtonNo.
				if (GameData.GetSharedGamedata().isHex)
				{
					GameControllerHex.instance.GameOver(false, true, false);
				}
				else
				{
					GameController.instance.GameOver(false, true, false, false);
				}
				Invoke("ShowGameOverPanel", 0.5f);

				FirebaseTracker.LogEventOldFirebase(firebaseString + "ad_failed");
			}
		});


		// Logged when the request is made, before the reward result arrives.
		FirebaseTracker.LogEventOldFirebase(firebaseString + "use_ad");
		FirebaseTracker.LogEvent("continue_by_video");
	}
}
