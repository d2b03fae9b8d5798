using System.Collections.Generic;
using Firebase.Analytics;
using UnityEngine;

/// <summary>
/// Static entry points for analytics; counters persist in PlayerPrefs and are reloaded on Awake, so
/// the static calls that use instance need this component in the scene.
/// </summary>
public class FirebaseTracker : MonoBehaviour
{
    // singleton component
    private static FirebaseTracker instance;

    private void Awake()
    {
        // The last Awake wins; the static duration timer methods invoke on this instance.
        instance = this;

        // PlayerPrefs.GetInt returns 0 for a missing key, so a first install starts every counter
        // at 0.
        sessionCount = PlayerPrefs.GetInt(KEY_SESSION_COUNT);
        gamePlayCount = PlayerPrefs.GetInt(KEY_GAME_PLAY_COUNT);
        impressionCount = PlayerPrefs.GetInt(KEY_IMPRESSION_COUNT);
        interstitialCount = PlayerPrefs.GetInt(KEY_INTERSTITIAL_COUNT);
        rewardCount = PlayerPrefs.GetInt(KEY_REWARD_COUNT);
        adClickedCount = PlayerPrefs.GetInt(KEY_AD_CLICKED_COUNT);
        bannerClickedCount = PlayerPrefs.GetInt(KEY_BANNER_CLICKED_COUNT);
        interstitialClickedCount = PlayerPrefs.GetInt(KEY_INTERSTITIAL_CLICKED_COUNT);
        rewardClickedCount = PlayerPrefs.GetInt(KEY_REWARD_CLICKED_COUNT);

        // tiersAdClicked
        tiersAdClicked = new List<int> {
            3, 5, 8,
            10, 15, 20, 30, 40, 50, 60, 70, 80, 90, 
			100, 200, 300, 400, 500
        };

        // tiersAdClickedNormal
        tiersAdClickedNormal = new List<int> {
            50, 100, 200
        };

        // tiersGamePlay
        tiersGamePlay = new List<int> {
            5, 10, 20,
            30, 40, 50, 60, 70, 80, 90, 100, 200, 500
        };

		// tiersGamePlayDuration
		tiersGamePlayDuration = new List<int> {
			1, 2, 3, 4, 5, 6, 8, 12, 16, 20, 30, 40, 50, 60
		};

		// tiersSession
		tiersSession = new List<int> {
            5, 10, 20,
            30, 40, 50, 60, 70, 80, 90, 100, 200, 500
        };

        // Runs after the tier lists exist, since the session tier lookup reads tiersSession.
        CountNewSession();
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnApplicationPause(bool pause)
    {
    }

    #region properties

    // track the number of session the user played game on it
    // with new session the game js start/end, minimize/maximize app
    private static int sessionCount;

    // track the number of game the user played game on it
    // new track event when play/replay button is click
    private static int gamePlayCount;

    // track the time the user play game on it
    private static int gameDuration;
    /// <summary>
    /// Holds the PlayerPrefs key for the running game; set by NewGame or ContinueGame and used by
    /// the 10 second timer and EndGame.
    /// </summary>
    private static string keyGameDuration;

    // track the number of interstitial, reward,... ads show to the user
    private static int impressionCount;

    // track the number of interstitial ads show to the user
    private static int interstitialCount;

    // track the number of reward ads show to the user
    private static int rewardCount;

    // track the number of user click on ad interstitial, reward, ...
    private static int adClickedCount;

    // track the number of user click on ad banner to close
    private static int bannerClickedCount;

    // track the number of user click on ad interstitial to close
    private static int interstitialClickedCount;

    // track the number of user click on ad reward to close
    private static int rewardClickedCount;

    // the list track user click ad
    private static List<int> tiersAdClicked;

    // the list track user click ad normal
    private static List<int> tiersAdClickedNormal;

    // the list track game play
    private static List<int> tiersGamePlay;

	// the list track game play duration
	private static List<int> tiersGamePlayDuration;

	// the list track session count
	private static List<int> tiersSession;

    #endregion properties

    #region key name

    private const string KEY_SESSION_COUNT = "firebase_session_count";
    private const string KEY_GAME_PLAY_COUNT = "firebase_game_play_count";
    /// <summary>
    /// Only a prefix; the full key adds board type and mode, e.g. "firebase_game_play_hex_bomb".
    /// </summary>
    private const string KEY_GAME_PLAY_DURATION = "firebase_game_play";

    private const string KEY_IMPRESSION_COUNT = "firebase_impression_count";
    private const string KEY_INTERSTITIAL_COUNT = "firebase_interstitial_count";
    private const string KEY_REWARD_COUNT = "firebase_reward_count";

    private const string KEY_AD_CLICKED_COUNT = "firebase_ad_clicked_count";
    private const string KEY_BANNER_CLICKED_COUNT = "firebase_banner_clicked_count";
    private const string KEY_INTERSTITIAL_CLICKED_COUNT = "firebase_interstitial_clicked_count";
    private const string KEY_REWARD_CLICKED_COUNT = "firebase_reward_clicked_count";

    #endregion key name

    #region EVENT name

    private const string EVENT_SESSION = "session_count";
    private const string EVENT_GAME_PLAY = "game_play_count";
    private const string EVENT_GAME_PLAY_DURATION = "game_play_duration";

    // new/old - both firebase
    private const string EVENT_USER_CLICK_AD = "User_Click_Ad"; //original
    private const string EVENT_USER_CLICK_AD_NORMAL = "user_click_ad"; //when ad is close

    // new/old - both firebase
    private const string PARAM_USER_CLICK_AD = "user_click_ad"; // original

    // parameter for user click ad, when an ad is close
    private const string PARAM_USER_CLICK_BANNER = "user_click_banner";
    private const string PARAM_USER_CLICK_INTERSTITIAL = "user_click_interstitial";
    private const string PARAM_USER_CLICK_REWARD = "user_click_reward";

    private const string EVENT_AD_IMPRESSION = "ads_impression_count";
    private const string EVENT_AD_INTERSTITIAL = "ads_interstitial_count";
    private const string EVENT_AD_REWARD = "ads_reward_count";

    private const string EVENT_GAME_OVER = "Game_Over";
    private const string PARAM_GAME_DURATION = "duration";
    private const string PARAM_GAME_SCORE = "score";

    private const string EVENT_PRESS_BUTTON = "Press_Button";
    private const string PARAM_BUTTON_NAME = "ButtonName";

    #endregion EVENT name

    #region track basic events

    /// <summary>
    /// track game play duration
    /// </summary>
    /// <returns></returns>
    public static int GetCurrentDuration()
    {
        return gameDuration;
    }

    /// <summary>
    /// whether the new firebase is used
    /// </summary>
    private static bool NewFirebase()
    {
        // While this returns false, the LogEvent overloads send nothing and only
        // LogEventOldFirebase reaches Firebase.
        return false;
    }

    /// <summary>
    /// LogEvent
    /// </summary>
    /// <param name="eventName"></param>
    public static void LogEvent(string eventName)
    {
        // GetTrackingString returns null for counts that are not a tier, so a null name means
        // there is nothing to log.
        if (eventName == null)
            return;

        if (NewFirebase())
            FirebaseAnalytics.LogEvent(eventName);
    }

    /// <summary>
    /// LogEvent
    /// </summary>
    /// <param name="eventName"></param>
    public static void LogEvent(string eventName, string paramName, string paramValue)
    {
        if (NewFirebase())
            FirebaseAnalytics.LogEvent(eventName, paramName, paramValue);
    }

    /// <summary>
    /// LogEvent
    /// </summary>
    /// <param name="eventName"></param>
    public static void LogEvent(string eventName, Parameter[] parameters)
    {
        if (NewFirebase())
            FirebaseAnalytics.LogEvent(eventName, parameters);
    }

    /// <summary>
    /// LogEvent old firebase
    /// </summary>
    /// <param name="eventName"></param>
    public static void LogEventOldFirebase(string eventName)
    {
        // Fires only while NewFirebase is false, the opposite of the other LogEvent overloads.
        if (NewFirebase() == false)
            FirebaseAnalytics.LogEvent(eventName);
    }

    public static string GetGameModeName(GameController.GameMode gameMode)
    {
        if (gameMode == GameController.GameMode.Hard)
            return "hard";
        else if (gameMode == GameController.GameMode.CanRotate)
            return "rotate";
        else if (gameMode == GameController.GameMode.Bomb)
            return "bomb";
        else if (gameMode == GameController.GameMode.DoubleCross)
            return "double_cross";
        else if (gameMode == GameController.GameMode.DailyMode)
            return "daily_mode";

        else if (gameMode == GameController.GameMode.TimeMode)
            return "time_mode";

        // Any mode not listed, including Classic, is reported as "classic".
        return "classic";
    }

    /// <summary>
    /// get tier of value, the result tier value inside param tiers
    /// </summary>
    /// <param name="value"></param>
    /// <param name="tiers"></param>
    /// <returns></returns>
    private static int GetTrackingTier(int value, List<int> tiers)
    {
        // Matches only exact tier values, not ranges; 6 with tiers {5, 10} gives 0, so an event
        // fires only on the call where the count equals a tier.
        if (value <= tiers[tiers.Count - 1] && tiers.Contains(value))
            return value;

        return 0;
    }

    /// <summary>
    /// get track string with content = eventName + tierValue 
    /// value will be get tier, or the max.value tiers
    /// </summary>
    /// <param name="content"></param>
    /// <param name="value"></param>
    /// <param name="tiers"></param>
    /// <returns></returns>
    private static string GetTrackingString(string content, int value, List<int> tiers)
    {
        int tier = GetTrackingTier(value, tiers);
        if (tier > 0)
        {
            // The largest tier gets an "over" label, e.g. 500 with tiersSession gives
            // "session_count_over_500"; counts above it give null.
            if (tier == tiers[tiers.Count - 1])
                return string.Format("{0}_over_{1}", content, tier);
            else
                return string.Format("{0}_{1}", content, tier);
        }

        return null;
    }

    /// <summary>
    /// get track string with content = eventName + durationValue
    /// </summary>
    /// <returns></returns>
    public static string GetTrackingStringDuration(string content, int durationInSecs)
    {
        // get the number of minutes
        int minutes = durationInSecs / 60;

        // if the remainder >=30s, increase the min value by 1
        if (durationInSecs % 60 >= 30)
            minutes++;

        // Minutes round to nearest: 89 s gives 1, 90 s gives 2, 3030 s gives 51 and "_over_50".
        if (minutes > 50)
            return content + "_over_50";

        if (minutes > 0)
            return content + "_" + minutes.ToString();

        // Under 30 seconds rounds to 0 minutes and yields an empty string, which LogEvent does not
        // skip as it does null.
        return string.Empty;
    }

    /// <summary>
    /// Calculate our tier based on the score the player gets. It returns the step used for the score:
    /// score up to 1000 returns 100
    /// score between 1000 and 10000 returns 500
    /// score between 10000 and 100000 returns 5000
    /// score above 100000 returns the score itself
    /// </summary>
    /// <returns></returns>
    public static int GetScoreTier(int score)
    {
        // Boundaries are exclusive: 1000 still returns 100, 1001 returns 500.
        if (score > 100000)
            return score;
        if (score > 10000)
            return 5000;
        if (score > 1000)
            return 500;
        return 100;
    }

    /// <summary>
    /// get track string with content = eventName + score value
    /// </summary>
    /// <returns></returns>
    public static string GetTrackingStringScore(string content, int score)
    {
        int scoreTier = GetScoreTier(score);
        // Rounds down to a multiple of the step, then rounds half up: 1260 gives step 500, 1000,
        // remainder 260 ≥ 250, so "score_1500"; 40 gives value 0 and empty.
        int value = scoreTier * (score / scoreTier);
        if ((value > 0 ? score % value : score) >= scoreTier / 2)
            value += scoreTier;

        // Checked after rounding, so every score above 100000 collapses into one label.
        if (score > 100000)
            return content + "_over_" + 100000;

        if (value >= 100)
            return content + "_" + value.ToString();

        return string.Empty;
    }

    public static void LogPressButton(string buttonName)
    {
        LogEvent(EVENT_PRESS_BUTTON, PARAM_BUTTON_NAME, buttonName);
    }

    #endregion track basic events

    #region session

    public static void CountNewSession()
    {
        sessionCount++;
        PlayerPrefs.SetInt(KEY_SESSION_COUNT, sessionCount);
        // Logs only when the new count hits a tier value.
        LogEvent(GetTrackingString(EVENT_SESSION, sessionCount, tiersSession));
    }

    #endregion session

    #region game play

    /// <summary>
    /// count new game play
    /// </summary>
    public static void CountGamePlay()
    {
        gamePlayCount++;
        PlayerPrefs.SetInt(KEY_GAME_PLAY_COUNT, gamePlayCount);
        LogEvent(GetTrackingString(EVENT_GAME_PLAY, gamePlayCount, tiersGamePlay));
    }

    private static string GetGameDurationKeyName(bool isHex, GameController.GameMode gameMode)
    {
        string type = isHex ? "hex" : "square";
        string mode = GetGameModeName(gameMode);
        return string.Format("{0}_{1}_{2}", KEY_GAME_PLAY_DURATION, type, mode);
    }

    /// <summary>
    /// reset game duration time
    /// </summary>
    public static void NewGame(bool isHex, GameController.GameMode gameMode)
    {
        gameDuration = 0;
        keyGameDuration = GetGameDurationKeyName(isHex, gameMode);
        PlayerPrefs.DeleteKey(keyGameDuration);

        // Adds 10 s every 10 s, so play time counts in whole 10 s steps and a game shorter than 10
        // s stays 0.
        instance.InvokeRepeating("AddGameDuration10Secs", 10f, 10f);

        Utilities.Log("====== NewGame ======");
    }

    public static void ContinueGame(bool isHex, GameController.GameMode gameMode)
    {
        keyGameDuration = GetGameDurationKeyName(isHex, gameMode);
        gameDuration = PlayerPrefs.GetInt(keyGameDuration);
        // Resumes from the saved total; without a prior PauseGame or EndGame a second repeating
        // invoke would stack and double the count.
        instance.InvokeRepeating("AddGameDuration10Secs", 10f, 10f);
        Utilities.Log(string.Format("====== ContinueGame: {0} ======", gameDuration));
    }

    public static void PauseGame()
    {
        if (instance.IsInvoking("AddGameDuration10Secs"))
            instance.CancelInvoke("AddGameDuration10Secs");

        Utilities.Log(string.Format("====== PauseGame: {0} ======", gameDuration));
    }

    /// <summary>
    /// EndGame
    /// </summary>
    public static void EndGame(bool isHex, GameController.GameMode gameMode, int score)
    {
        // event log event number
        LogEvent(GetTrackingStringDuration(EVENT_GAME_PLAY_DURATION, gameDuration));

        Parameter paramDuration = new Parameter(PARAM_GAME_DURATION, GetTrackingStringDuration(PARAM_GAME_DURATION, gameDuration));
        Parameter paramScore = new Parameter(PARAM_GAME_SCORE, GetTrackingStringScore(PARAM_GAME_SCORE, score));
        Parameter[] parameters = new Parameter[] { paramDuration, paramScore };
        LogEvent(EVENT_GAME_OVER, parameters);

        // log to check
        Utilities.Log("\t" + GetTrackingStringDuration(PARAM_GAME_DURATION, gameDuration));
        Utilities.Log("\t" + GetTrackingStringScore(PARAM_GAME_SCORE, score));

        // Clears the saved total so a later ContinueGame for this mode starts from 0.
        gameDuration = 0;
        PlayerPrefs.DeleteKey(keyGameDuration);

        if (instance.IsInvoking("AddGameDuration10Secs"))
            instance.CancelInvoke("AddGameDuration10Secs");
    }

    public void AddGameDuration10Secs()
    {
        gameDuration += 10;
        Utilities.Log(gameDuration);
        // Saved on each tick so a killed app can resume the duration with ContinueGame.
        PlayerPrefs.SetInt(keyGameDuration, gameDuration);
    }

    #endregion game play

    #region ads

    public static void GameOver(int score)
    {
    }

    public static void CountImpression()
    {
        impressionCount++;
        PlayerPrefs.SetInt(KEY_IMPRESSION_COUNT, impressionCount);

        LogEvent(EVENT_AD_IMPRESSION);
    }

    public static void CountInterstitial()
    {
        interstitialCount++;
        PlayerPrefs.SetInt(KEY_INTERSTITIAL_COUNT, interstitialCount);
        LogEvent(EVENT_AD_INTERSTITIAL);
        // Every interstitial and reward view also counts as a general impression.
        CountImpression();
    }

    public static void CountReward()
    {
        rewardCount++;
        PlayerPrefs.SetInt(KEY_REWARD_COUNT, rewardCount);
        LogEvent(EVENT_AD_REWARD);
        CountImpression();
    }

    /// <summary>
    /// Count AdClicked.
    /// Track ad.clicked tiers
    /// Track ad click kind: banner, interstitial, reward
    /// </summary>
    /// <param name="bonusParam"></param>
    private static void CountAndTrackAdClicked(Parameter bonusParam)
    {
        adClickedCount++;
        PlayerPrefs.SetInt(KEY_AD_CLICKED_COUNT, adClickedCount);

        // PARAM
        var parameters = new List<Parameter>();
        // param tier click ad, assume 50 
        string userClickAdTier = GetTrackingString(PARAM_USER_CLICK_AD, adClickedCount, tiersAdClicked);
        // Each per-kind click count and the overall click count use tiersAdClicked; the
        // user_click_ad_N event uses tiersAdClickedNormal.
        if (userClickAdTier != null)
            parameters.Add(new Parameter(PARAM_USER_CLICK_AD, userClickAdTier));
        // bonus param (banner, interstitial, reward, same_event)
        if (bonusParam != null)
            parameters.Add(bonusParam);

        // Event User_Click_Ad
        if (parameters.Count > 0)
            LogEvent(EVENT_USER_CLICK_AD, parameters.ToArray());

        // EVENT user_click_ad_50
        LogEvent(GetTrackingString(EVENT_USER_CLICK_AD_NORMAL, adClickedCount, tiersAdClickedNormal));
    }

    public static void CountBannerClicked()
    {
        bannerClickedCount++;
        PlayerPrefs.SetInt(KEY_BANNER_CLICKED_COUNT, bannerClickedCount);

        // get bonus param
        Parameter bonusParam = null;
        // Uses the banner's own count, so the bonus parameter appears only when banner clicks hit
        // a tier.
        string paramValue = GetTrackingString(PARAM_USER_CLICK_BANNER, bannerClickedCount, tiersAdClicked);
        if (paramValue != null)
            bonusParam = new Parameter(PARAM_USER_CLICK_BANNER, paramValue);

        CountAndTrackAdClicked(bonusParam);
    }

    public static void CountInterstitialClicked()
    {
        interstitialClickedCount++;
        PlayerPrefs.SetInt(KEY_INTERSTITIAL_CLICKED_COUNT, interstitialClickedCount);

        // get bonus param
        Parameter bonusParam = null;
        string paramValue = GetTrackingString(PARAM_USER_CLICK_INTERSTITIAL, interstitialClickedCount, tiersAdClicked);
        if (paramValue != null)
            bonusParam = new Parameter(PARAM_USER_CLICK_INTERSTITIAL, paramValue);

        CountAndTrackAdClicked(bonusParam);
    }

    public static void CountRewardClicked()
    {
        rewardClickedCount++;
        PlayerPrefs.SetInt(KEY_REWARD_CLICKED_COUNT, rewardClickedCount);

        // get bonus param
        Parameter bonusParam = null;
        string paramValue = GetTrackingString(PARAM_USER_CLICK_REWARD, rewardClickedCount, tiersAdClicked);
        if (paramValue != null)
            bonusParam = new Parameter(PARAM_USER_CLICK_REWARD, paramValue);

        CountAndTrackAdClicked(bonusParam);
    }

    #endregion ads
}
