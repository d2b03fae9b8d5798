/*
 * Keeps one persistent service object that starts Play Games, Firebase, saved data and theme
 * state, then gates ads, rewards and analytics around app pause and resume. Start publishes the
 * object through the static shareInstance after Init, so static helpers such as AddParticleSmoke
 * need Start to have run first. The canShowInterstitial flag is shared with the ad script:
 * sign-in, leaderboards, ad clicks and rewards clear it so the next resume skips one interstitial,
 * and resume sets it back. PlayerPrefs hold the counters and flags for games played, rating, Play
 * Games sign-in and per-event play counts.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using TheNextFlow.UnityPlugins;
using Firebase.Analytics;
using Firebase;

public class GlobalServices : MonoBehaviour
{
	/// <summary>
	/// PlayerPrefs keys; a missing key reads as not rated, zero games and never signed in.
	/// </summary>
	public static string KEY_DID_RATE_US = "DidRateUs";
	public static string KEY_NUM_GAMES = "NumGames";
	/// <summary>
	/// Static, so the rate prompt appears at most once per app run whatever the random roll.
	/// </summary>
	public static bool didShowRateUs = false;
	public static bool needLoadFromCloud = false;
	/// <summary>
	/// Notification name the ad script observes to refresh its ad state from game data.
	/// </summary>
	public static string UpdateNotificationID = "UpdateWithNewGameData";
	public static string KEY_LOGGED_IN_GPS = "LoggedInGPS";

	public GameObject canvasLeaves = null;
	public GameObject canvasLoading = null;
	public GameObject canvasExitGamePrefab = null;
	public GameObject canvasTutorialPrefab = null;
	public GameObject canvasRankingNotification = null;
	public GameObject canvasShopPrefab = null;
	public GameObject canvasShopSubscriptionPrefab = null;
	public GameObject canvasDailyIntroPrefab = null;
	public GameObject canvasDailyGameOverPrefab = null;
	public GameObject canvasDailyWonPrefab = null;
	public GameObject canvasPopupWatchAdsTempPrefab = null;
	public GameObject canvasPopupWatchAdsX2Prefab = null;

	public ParticleSystem particleSystemSmokePrefab = null;

	public Purchaser inAppPurchaser = null;

	public GoogleMobileAdsDemoScript admob = null;
	public RateManager rateManager = null;

	public ScreenshotCapturer screenshotCapturerSquare;
	public ScreenshotCapturer screenshotCapturerHex;

	public static GlobalServices shareInstance;
	/// <summary>
	/// Stamped when the app goes to background; it holds DateTime.MinValue until the first pause,
	/// so that first resume looks like a long absence.
	/// </summary>
	private DateTime timeLeaveGame;
	/// <summary>
	/// One-shot gate read on resume: when false, that resume shows no interstitial and the flag is
	/// reset to true.
	/// </summary>
	public bool canShowInterstitial = true;

	/// <summary>
	/// Runs before any Start, so the VersionConfig values below are in place before other scripts
	/// read them in Start.
	/// </summary>
	void Awake()
	{
		//Let this object being non-destructible
		DontDestroyOnLoad(this);
		// Assign IAP information
		VersionConfig.KEY_IP_15_MAGIC_HATS = "fillwooden.15_magic_hats";
		VersionConfig.KEY_IP_30_MAGIC_HATS = "fillwooden.30_magic_hats";
		VersionConfig.KEY_IP_50_MAGIC_HATS = "fillwooden.50_magic_hats";
		VersionConfig.NEW_ROTATE = true;

		VersionConfig.FADE_IN_OUT = true;
		VersionConfig.VIBRATE = true;
	}

	void Start()
	{
		// shareInstance is assigned here rather than in Awake, so other objects must not use it
		// from their own Awake.
		shareInstance = this;
		Init();
		// These loads replace any prefab assigned in the inspector; Resources.Load returns null if
		// a path is missing.
		canvasDailyIntroPrefab = Resources.Load<GameObject>("Prefab/CanvasGameOverDailyModeIntro FW");
		canvasDailyGameOverPrefab = Resources.Load<GameObject>("Prefab/CanvasGameOverDailyMode FW");
		canvasDailyWonPrefab = Resources.Load<GameObject>("Prefab/CanvasGameOverDailyModeWon FW");
		canvasShopPrefab = Resources.Load<GameObject>("Prefab/CanvasShop FW");
	}

	// Service init
	public void Init()
	{
		// Game data
		GameData.GetSharedGamedata();

		// Login
		InitGPS();

		// Firebase Analytics
		InitFirebaseCrashAnalytics();

		// Signs in silently only if the last stored attempt succeeded; InitGPS must already have
		// activated the platform.
		if (DidLoginGPSOnce())
		{
			LoginGPS();
		}

		// Progess
		ProgressData.GetSharedProgressData();

		// Save game
		SaveLoadProgress.SaveGame();

		// Update theme mode (GOOD, UNKNOWN, BLACK)
		ThemeModeController.UpdateThemMode();
	}

	void InitFirebaseCrashAnalytics()
	{
		// The continuation runs through the default task scheduler, off Unity's main thread, and
		// only logs the dependency status.
		FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
			var dependencyStatus = task.Result;
			if (dependencyStatus == DependencyStatus.Available)
			{
				// Create and hold a reference to your FirebaseApp,
				// where app is a Firebase.FirebaseApp property of your application class.
				var app = FirebaseApp.DefaultInstance;
				Debug.Log("Firebase Crash Analytics ready!");
			}
			else
			{
				UnityEngine.Debug.LogError(System.String.Format(
					"Could not resolve all Firebase dependencies: {0}", dependencyStatus));
			}
		});
	}

	public void InitGPS()
	{
		// activate google play service
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.InitializeInstance(config);

		// Activate makes Play Games the backend of Unity's Social API, which the sign-in and
		// leaderboard calls below use.
		PlayGamesPlatform.Activate();
	}

	public void LoginGPS()
	{
		// Offline, no sign-in is tried and the stored sign-in flag keeps its old value.
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			// Cleared while sign-in is in progress so a resume during it skips the interstitial;
			// the callback reopens the gate and stores whether this attempt succeeded.
			canShowInterstitial = false;
			Social.localUser.Authenticate((bool success) =>
			{
				canShowInterstitial = true;
				PlayerPrefs.SetInt(KEY_LOGGED_IN_GPS, success ? 1 : 0);
			});
		}
	}

	public void LoginGPSAndShowLeaderboard()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			// The loading overlay covers the wait for authentication and is hidden in the callback
			// whatever the outcome; offline the method does nothing.
			canvasLoading.SetActive(true);
			canShowInterstitial = false;
			Social.localUser.Authenticate((bool success) =>
			{
				canShowInterstitial = true;
				canvasLoading.SetActive(false);
				PlayerPrefs.SetInt(KEY_LOGGED_IN_GPS, success ? 1 : 0);

				if (success)
				{
					Social.ShowLeaderboardUI();
					canShowInterstitial = false;

					// All best scores are posted only after the first successful sign-in through
					// this path; the PostedAllScores key stops repeats.
					if (!PlayerPrefs.HasKey("PostedAllScores"))
					{
						PostAllScoresToLeaderboard();
						PlayerPrefs.SetInt("PostedAllScores", 1);
					}
				}
			});
		}
	}
	void Update()
	{
		// On Android the back button arrives as Escape; "Yes" quits, "No" just closes the dialog.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			MobileNativePopups.OpenAlertDialog(Application.productName, "Are you sure you want to exit?", "Yes", "No",
			delegate ()
			{
				Application.Quit();
			},

			delegate ()
			{
			});
		}
	}

	/// <summary>
	/// Waits for the end of the current frame before quitting; it must be run with StartCoroutine.
	/// </summary>
	public static IEnumerator Quit()
	{
		yield return new WaitForEndOfFrame();
		Application.Quit();
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// False means the app has returned to foreground; true, handled at the end, saves and
		// stamps the leave time.
		if (!pauseStatus)
		{
			// Don't show ads if turn back from ads
			if (canvasLoading)
			{
				canvasLoading.SetActive(false);
			}

			// While a reward video is showing, resume does nothing, including the share reward and
			// the session count.
			if (!admob.isViewingRewardAd)
			{
				// Only check this when the game is resume
				if (ButtonShareSocial.didShareSocial)
				{
					// A share flagged before leaving pays its reward once on return, in place of
					// an interstitial.
					ButtonShareSocial.didShareSocial = false;

					canShowInterstitial = true;
					AddRewardedMagicHats(FirebaseRemoteConfig.shareSocialReward);
				}
				else
				{
					// Only show ads when the game is in foreground. Backfround ads will be rejected by Admob
					if (canShowInterstitial)
					{
						GameData gameData = GameData.GetSharedGamedata();
						// Interstitials need ads on, not paused by the temporary removal, and no
						// subscription; intersSplashAdsPercent is then the chance out of 100, e.g.
						// 30 shows on rolls 1 to 30.
						if (gameData.isAdmobEnable && gameData.isAdmobEnableTemp && !SubscriptionChecker.HasSupscription())
						{
							// Show inters when return to game (Splash & Game Ready Ads)
							if (UnityEngine.Random.Range(1, 101) <= FirebaseRemoteConfig.intersSplashAdsPercent)
							{
								admob.ShowInterstitial();
							}
						}

						// New session
						TimeSpan timeSpan = DateTime.Now - timeLeaveGame;
						var totalMinutes = timeSpan.TotalMinutes;
						// An absence over 10 minutes, or a clock moved backwards giving a negative
						// span, counts as a new session; e.g. 12 minutes away counts, 4 does not.
						if (totalMinutes < 0 || totalMinutes > 10)
						{	
							FirebaseTracker.CountNewSession();
							Utilities.Log("-- New Session --");
						}
					}
					else
					{
						// Show ads next time
						canShowInterstitial = true;
					}

					// Check subscription
					if (SubscriptionChecker.HasSupscription() && SubscriptionChecker.IsSubscriptionExpired())
					{
						// An expired subscription turns both ad flags back on and restarts banner
						// and interstitial requests.
						Utilities.Log("OnApplicationPause - Subscription expire");
						GameData.GetSharedGamedata().isAdmobEnable = true;
						GameData.GetSharedGamedata().isAdmobEnableTemp = true;
						admob.StartAdmob();
					}
				}
			}
		}
		else
		{
			// Progress is saved whenever the app is backgrounded, since it may be killed before it
			// resumes.
			SaveLoad.SaveGame();
			timeLeaveGame = DateTime.Now;
		}
	}

	/// <summary>
	/// numHat reaches the UI only through the static CanvasAddMagicHat.numHatsRewarded, set before
	/// the canvas is shown; then the hat label of whichever controller exists is refreshed, square
	/// first.
	/// </summary>
	public void AddRewardedMagicHats(int numHat)
	{
		GameData.GetSharedGamedata();

		// Save game (wait until display Cavnas Received)
		GPG_CloudSaveSystem.Instance.SaveToCloud();

		// Update UI
		CanvasAddMagicHat.numHatsRewarded = numHat;
		CanvasMainMenu.ShowCanvasReceivedMagicHats();

		if (GameController.instance != null)
		{
			GameController.instance.UpdateNumMagicHatText();
		}
		else if (GameControllerHex.instance != null)
		{
			GameControllerHex.instance.UpdateNumMagicHatText();
		}
	}

	void OnApplicationQuit()
	{
		SaveLoad.SaveGame();
	}

	// Add 1 particle smoke to scene
	public static void AddParticleSmoke(Vector3 pos)
	{
		// Static helper that relies on shareInstance being set; with no smoke prefab assigned it
		// does nothing.
		if (shareInstance.particleSystemSmokePrefab)
		{
			ParticleSystem particleSmoke = Instantiate(shareInstance.particleSystemSmokePrefab);
			particleSmoke.transform.position = pos;
		}
	}

	// Search in gamedata, return value from 0-10
	public int GetScoresLayer(bool isHex, GameController.GameMode gameMode, int scores)
	{
		// Maps a score to a 0–10 band of its mode's cap: scores * 10 / maxScore is integer
		// division, so 30000 in square Classic (cap 80000) gives 3, and anything at or above the
		// cap is clamped to 10.
		int maxScore = GetMaxScore(isHex, gameMode);
		int result = (int)Mathf.Floor(scores * 10 / maxScore);
		if (result > 10)
		{
			result = 10;
		}

		return result;
	}

	// Search in gamedata
	public int GetMaxScore(bool isHex, GameController.GameMode gameMode)
	{
		// Fixed caps per board shape; modes not listed fall to the default, e.g. square Classic
		// gets 80000 and hex Hard or CanRotate 20000.
		if (!isHex)
		{
			switch (gameMode)
			{
				case GameController.GameMode.Bomb:
					return 12000;
				case GameController.GameMode.CanRotate:
					return 300000;
				case GameController.GameMode.Hard:
					return 5000;
				case GameController.GameMode.DoubleCross:
					return 300000;
				default:
					return 80000;
			}
		}
		else
		{
			switch (gameMode)
			{
				case GameController.GameMode.Classic:
					return 150000;
				case GameController.GameMode.Bomb:
					return 6000;
				default:
					return 20000;
			}
		}
	}

	public void DestroyGameObject(GameObject gameObject)
	{
		Destroy(gameObject);
	}

	// Will be send if play 1 game (both win or lose)
	public void LogPlayOneGame(bool isHex, GameController.GameMode gameMode)
	{
		LogGameEvent("play_game", isHex, gameMode);
	}

	// Will be send if finished 1 game (only win)
	public void LogFinishOneGame(bool isHex, GameController.GameMode gameMode)
	{	
		LogGameEvent("finished_game", isHex, gameMode);
	}

	public void LogGameEvent(string content, bool isHex, GameController.GameMode gameMode)
	{
		// Log firebase analytic
		LogOnePlayEvent(content);
	}

	public void LogOnePlayEvent(string content)
	{
		// Per-event play counter kept in PlayerPrefs under "key_" plus the event name.
		int num = 0;
		string keyEvent = "key_" + content;

		if (PlayerPrefs.HasKey(keyEvent))
		{
			num = PlayerPrefs.GetInt(keyEvent);
		}

		num += 1;
		PlayerPrefs.SetInt(keyEvent, num);

		// Logs milestones only: every 10th play below 100 (10 to 90), then every 100th from 100 to
		// 500; past 500 the count still rises but nothing is logged, e.g. play 200 logs
		// play_game_200_times.
		if (num < 100)
		{
			if (num % 10 == 0)
			{
				FirebaseTracker.LogEvent(content + "_" + num + "_times");
			}
		}
		else if (num <= 500)
		{
			if (num % 100 == 0)
			{
				FirebaseTracker.LogEvent(content + "_" + num + "_times");
			}
		}
	}

	/// <summary>
	/// True only when the stored value is exactly 1; a missing key or any other value means not
	/// rated.
	/// </summary>
	public static bool DidRate()
	{
		bool result;
		if (PlayerPrefs.HasKey(KEY_DID_RATE_US))
		{
			if (PlayerPrefs.GetInt(KEY_DID_RATE_US) == 1)
			{
				result = true;
			}
			else
			{
				result = false;
			}
		}
		else
		{
			result = false;
		}

		return result;
	}

	public bool ShowRateUs()
	{
		bool result;
		Utilities.Log("Num games: " + GetNumGames());
		// The prompt needs at least 5 games, no rating, none shown this run, and a roll 1–100
		// strictly below ratePercent, so ratePercent 30 gives 29 chances in 100.
		if (GetNumGames() >= 5)
		{
			if (!DidRate() && !didShowRateUs)
			{
				if (UnityEngine.Random.Range(1, 101) < FirebaseRemoteConfig.ratePercent)
				{
					didShowRateUs = true;
					rateManager.RateGame();
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else
			{
				result = false;
			}
		}
		else
		{
			result = false;
		}

		return result;
	}

	public static int GetNumGames()
	{
		return PlayerPrefs.GetInt(KEY_NUM_GAMES);
	}

	public static void AddNumGames(int num)
	{
		// A missing key reads as 0, so the first call stores num itself.
		int currentNumberGames = PlayerPrefs.GetInt(KEY_NUM_GAMES) + num;
		PlayerPrefs.SetInt(KEY_NUM_GAMES, currentNumberGames);
	}

	public void ChangeScene(string sceneName)
	{
		// With fading on, the scene loads only after the fade-out completes, inside its callback.
		if (VersionConfig.FADE_IN_OUT)
		{
			FadeScene.instance.FadeOut(delegate ()
			{
				SceneManager.LoadScene(sceneName);
			});
		}
		else
		{
			SceneManager.LoadScene(sceneName);
		}
	}

	/// <summary>
	/// A return user is anyone for whom the ShowTutorial key exists, whatever its value.
	/// </summary>
	public static bool IsReturnUser()
	{
		return PlayerPrefs.HasKey("ShowTutorial");
	}

	/// <summary>
	/// Only a stored success counts; a later failed sign-in overwrites it with 0.
	/// </summary>
	public static bool DidLoginGPSOnce()
	{
		bool result;
		if (PlayerPrefs.HasKey(KEY_LOGGED_IN_GPS))
		{
			result = PlayerPrefs.GetInt(KEY_LOGGED_IN_GPS) == 1;
		}
		else
		{
			result = false;
		}

		return result;
	}

	public void ShowLeaderboardUI()
	{
		// Already signed in shows the board now, otherwise sign-in comes first; the gate is
		// cleared so the resume after leaving the board skips an interstitial.
		if (Social.localUser.authenticated)
		{
			Social.ShowLeaderboardUI();
			canShowInterstitial = false;
		}
		else
		{
			LoginGPSAndShowLeaderboard();
		}
	}

	public static void PostAllScoresToLeaderboard()
	{
		GameData gameData = GameData.GetSharedGamedata();
		int index = 0;

		// Do not post game with index = > 0 because it is not opening
		PostScoreToLeaderboard(VersionConfig.KEYS_LEADERBOARD_1010_CLASSIC[index], gameData.bestScored);
		// Index 0 of each per-mode key array is posted, while DoubleCross and the hex modes use
		// single keys.
		PostScoreToLeaderboard(VersionConfig.KEYS_LEADERBOARD_1010_BOMB[index], gameData.bestScoredBomb);
		PostScoreToLeaderboard(VersionConfig.KEYS_LEADERBOARD_1010_DOUBLE_CROSS, gameData.bestScoredDoubleCross);
		PostScoreToLeaderboard(VersionConfig.KEYS_LEADERBOARD_1010_HARD[index], gameData.bestScoredHard);
		PostScoreToLeaderboard(VersionConfig.KEYS_LEADERBOARD_1010_ROTATE[index], gameData.bestScoredRotate);
		PostScoreToLeaderboard(VersionConfig.KEYS_LEADERBOARD_HEX_CLASSIC, gameData.bestScoredHex);
		PostScoreToLeaderboard(VersionConfig.KEYS_LEADERBOARD_HEX_BOMB, gameData.bestScoredBombHex);
		PostScoreToLeaderboard(VersionConfig.KEYS_LEADERBOARD_HEX_ROTATE, gameData.bestScoredRotateHex);
	}

	static void PostScoreToLeaderboard(string leaderboard, int score)
	{
		// Null or empty ids are skipped and nothing is sent unless signed in; failed reports are
		// neither retried nor logged.
		if (string.IsNullOrEmpty(leaderboard))
		{
			return;
		}

		if (Social.localUser.authenticated)
		{
			Social.ReportScore(score, leaderboard, (bool success) =>
			{
				if (success)
				{
					Utilities.Log("Success");
				}
			});
		}
	}
}
