/// <summary>
/// The game's tunable settings, read as static fields across the game. These are the values the
/// game runs with; percentages are out of 100 and compared with Random.Range(1, 101).
/// </summary>
public class FirebaseRemoteConfig
{
    // Chance of an interstitial at game over, on replay, on going home, on pause and on resume.
    public static int intersEndPercent = 40;
    public static int intersReplayPercent = 30;
    public static int intersHomePercent = 30;
    public static int intersPausePercent = 20;
    public static int intersSplashAdsPercent = 30;

    /// <summary>
    /// Chance of the rate prompt once enough games were played.
    /// </summary>
    public static int ratePercent = 50;

    // Magic hats for a rewarded video, min and max inclusive; the daily win has its own range.
    public static int magicHatMinReward = 1;
    public static int magicHatMaxReward = 2;
    public static int magicHatMinRewardDaily = 1;
    public static int magicHatMaxRewardDaily = 3;

    /// <summary>
    /// Hours between free gifts, and the hats each gift gives.
    /// </summary>
    public static int freeGiftTime = 4;
    public static int freeGiftValue = 1;

    /// <summary>
    /// Hats for a share, and days before a share is rewarded again.
    /// </summary>
    public static int shareSocialReward = 1;
    public static int shareSocialRewardWaitTime = 1;

    /// <summary>
    /// Videos to watch to remove the ads for a while, and that while in minutes.
    /// </summary>
    public static int removeAdsTempNumVideos = 3;
    public static int removeAdsTempTime = 30;

    /// <summary>
    /// Six "percent,score" rows joined by '|': scores ascend, and a best score above a row's score
    /// puts the player in that row's top percent.
    /// </summary>
    public static string rankingsInfo = "50,100|30,300|20,600|10,1000|5,2000|1,4000";

    /// <summary>
    /// The promoted new game as "name,package id"; empty when there is none, which hides the panel.
    /// </summary>
    public static string newGame = "";
}
