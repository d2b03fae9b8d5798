/*
 * Game over popup for both board types. It reads the final and best score from the hex or square
 * controller, counts the score up, may show an interstitial ad, and offers restart, home and mode
 * selection. Start fixes a screen-center rest position and a half-second linear slide, and shows
 * the share button only when the watch-ad button is off. Start does not begin the slide. ShowPanel
 * leads through DidShowPanelMessage to the inherited ShowPanelMain, whose tween ends in
 * DidShowPanelMain and UpdateUI.
 */
using System;

using UnityEngine;

using UnityEngine.UI;



using DG.Tweening;

using Firebase.Analytics;



public class CanvasGameOver : CanvasGame{
	public Image mainImage;
	public GameObject panelMessage;
	public Sprite spriteBombExplodedMsg;
	public Text textMessage;

	public Text textFinalPoints;
	public Text textBest;

	public Sprite spriteBombExploded;

    public bool isBombExplode;

	public GameObject panelLeftHand;
	public GameObject panelRightHand;

    public bool showAds = true;

	private ParticleSystem par1;
	private ParticleSystem par2;

    public Button buttonWatchAd;

    public Button buttonShareFb;

    public GameObject moreGamesContainer;
    protected bool playGameOverSound = true;

    /// <summary>
    /// The most recently started game over popup; set in Start and not cleared here.
    /// </summary>
    public static CanvasGameOver instance;

    public override void Start ()
    {
        instance = this;

		// Always the screen center, even on a camera canvas, since base Start is not called.
		originalPos = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);

        if( isBombExplode && mainImage )
        {
            mainImage.sprite = spriteBombExploded;
        }

        time = 0.5f;
        easeInType = easeOutType = Ease.Linear;


        if(buttonWatchAd != null && buttonShareFb != null)
        {
            // activeSelf ignores the parent's state, so the share button depends only on the
            // watch-ad button's own flag.
            buttonShareFb.gameObject.SetActive(!buttonWatchAd.gameObject.activeSelf);
        }

        
    }
	public void ButtonShareFacebookClicked()
	{
	}
    /// <summary>
    /// Entry point for showing: logs the screen to Firebase Analytics and starts the slide-in.
    /// </summary>
    protected virtual void ShowPanel()
    {
        FirebaseAnalytics.SetCurrentScreen("Game Over", "");
        DidShowPanelMessage();
    }

	protected override void Awake () {
		base.Awake ();
	}

	public void CheckTest()
	{
		if (GameData.GetSharedGamedata().isHex)
		{
			GameControllerHex.instance.CheckGameOVer();
		}
		else
		{
			GameController.instance.CheckGameOVer();
		}

	}

	public void RestartTest()
	{
		if (GameData.GetSharedGamedata().isHex)
		{
			GameControllerHex.instance.RestartGame();
		}
		else
		{
			GameController.instance.RestartGame();
		}

	}

    private void DidShowPanelMessage()
    {
        if (panelMessage != null)
        {
            // The message panel is hidden before the main panel is turned on and slid in.
            panelMessage.gameObject.SetActive(false);
        }
        panelMain.gameObject.SetActive(true);
		ShowPanelMain();
		
	}

	

	public override void DidShowPanelMain()
	{
        UpdateUI ();

        GameData gameData = GameData.GetSharedGamedata();
        // Random.Range with ints excludes the upper bound, giving 1 to 100. With intersEndPercent
        // 30, rolls 1 to 30 show the ad, a 30% chance. Ads also need showAds, both enable flags
        // and no subscription.
        if (showAds && gameData.isAdmobEnable && gameData.isAdmobEnableTemp && !SubscriptionChecker.HasSupscription() && UnityEngine.Random.Range(1, 101) <= FirebaseRemoteConfig.intersEndPercent)
        {
            GlobalServices.shareInstance.admob.ShowInterstitial ();
        }
    }

    protected void UpdateUI()
    {
		// Daily mode shows no scores and leaves the game state untouched.
		if (GameController.gameMode == GameController.GameMode.DailyMode)
        {
			textBest.text = "";
			textFinalPoints.text = "";
			return;
        }
		GameController.gameState = GameController.GameState.GameOver;
		int finalPoints = 0;
		int bestScore = 0;
		if (GameData.GetSharedGamedata().isHex)
        {
			finalPoints = GameControllerHex.instance.pointsScored;

			bestScore = GameControllerHex.instance.GetBestScore();
        }
        else
        {
			finalPoints = GameController.instance.pointsScored;

			bestScore = GameController.instance.GetBestScore();
        }
        // Local duration; it shadows the inherited tween field without changing it.
        float time = 0.5f;

        if (textFinalPoints != null)
        {
            if (playGameOverSound)
                AudioManager.PlaySound(AudioManager.Instance().gameOver);
            // The final score counts up from 0 over half a second; the sound plays only when that
            // text exists and the popup has not turned it off.
            StartCoroutine(Utilities.CoroutineIncreasePoint(textFinalPoints, time, 0, finalPoints));
        }


        if (textBest != null)
        {
            textBest.text = bestScore.ToString(VersionConfig.FORMAT_NUMBER);
        }

        
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void RestartGame()
    {
        // The slide-out starts first and ends by destroying the popup, while the controller
        // restarts at once.
        HidePanelMain();

		if (GameData.GetSharedGamedata().isHex)
        {
			GameControllerHex.instance.RestartGame();
        }
        else
        {
			GameController.instance.RestartGame();
		}
		

        GlobalServices.shareInstance.ShowRateUs();

        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "game_over_click_restart");
        FirebaseTracker.LogPressButton("game_over_restart");
    }

    public void BackToHome()
    {
        GlobalServices.shareInstance.ChangeScene(VersionConfig.SCENE_MAIN_MENU_NAME);

        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "game_over_click_home");
        FirebaseTracker.LogPressButton("game_over_home");
    }

    public void ShowSelectModes()
    {
        CanvasMainMenu.ShowSelectModes(GameData.GetSharedGamedata().isHex);
    }
    

	public override void HidePanelMain()
	{
		base.HidePanelMain();
	}

	

}
