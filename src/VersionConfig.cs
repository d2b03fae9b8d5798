/// <summary>
/// Holds build-wide settings as mutable public static fields: scene names, feature switches, ad
/// unit, purchase and leaderboard identifiers, and the share hashtag. Other classes read them
/// directly. SHARE_SOCIAL_LOCAL chooses a one-time local share reward over the remote-timed one,
/// and CHANGE_SKIN gates skin switching, day mode and the extra tile palettes in
/// ThemeModeController. The fields are not readonly, so a change made at run time is seen
/// everywhere. The 1010 classic, bomb, rotate and hard leaderboard keys are arrays with one entry
/// each, while the hex and double-cross keys are single strings.
/// </summary>
public class VersionConfig
{

    public static string SCENE_MAIN_MENU_NAME = "MainMenuScene";

    public static string SCENE_GAME_1010_NAME = "GameScene";

    public static string SCENE_GAME_HEX_NAME = "GameSceneHex";

    public static string SCENE_TUTORIAL = "TutorialScene";

    public static string FORMAT_NUMBER = "";

    public static bool SHARE_SOCIAL_LOCAL = false;

    public static bool VIBRATE = false;

    public static string KEY_IP_15_MAGIC_HATS = null;

    public static string KEY_IP_30_MAGIC_HATS = null;

    public static string KEY_IP_50_MAGIC_HATS = null;

    public static string KEY_IP_SUBS_1_MONTH = null;

    public static string KEY_IP_SUBS_3_MONTHS = null;

    public static string KEY_IP_SUBS_1_YEAR = null;

    public static bool NEW_ROTATE = false;

    public static bool FADE_IN_OUT = false;

    public static bool SUBSCRIPTION = false;

    public static bool DAILY_MODE = true;

    public static bool SAVE_GAME_DATA = false;

    public static string VERSION_NAME = "";

    public static string PREFIX = "";

    public static string FBASE_PREFIX = "Wood_";

    public static bool USING_COLOR_BACKGROUND = false;

    public static bool CHANGE_SKIN = false;

    public static bool WOOD_FALL = true;

    public static int DELTA_SIZE = 10;

    // shareSocial
    public static string SHARE_SOCIAL_HASHTAG = "fillwoodenblock";

    // Admob
    public static string KEY_ADMOB_APP_ID = "YOUR_ADMOB_APP_ID";

    public static string KEY_ADS_BANNER = "YOUR_ADMOB_BANNER_UNIT_ID";

    public static string KEY_ADS_INTERSTITIAL = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";

    public static string KEY_ADS_REWARD_NO_MOVES = "YOUR_ADMOB_REWARDED_UNIT_ID";

    // in app purchase

    public static string KEY_IP_REMOVE_ADS = "fillwooden.removead";

    public static string KEY_IP_3_MAGIC_HATS = "fillwooden.3_magic_hats";

    public static string KEYS_LEADERBOARD_HEX_CLASSIC = "YOUR_LEADERBOARD_HEX_CLASSIC_ID";

    public static string KEYS_LEADERBOARD_HEX_BOMB    = "YOUR_LEADERBOARD_HEX_BOMB_ID";

    public static string KEYS_LEADERBOARD_HEX_ROTATE  = "YOUR_LEADERBOARD_HEX_ROTATE_ID";

    public static string KEYS_LEADERBOARD_HEX_HARD    = "YOUR_LEADERBOARD_HEX_HARD_ID";

    public static string KEYS_LEADERBOARD_1010_DOUBLE_CROSS = "YOUR_LEADERBOARD_1010_DOUBLE_CROSS_ID";

    public static string KEYS_LEADERBOARD_1010_TIME = "";

    public static string[] KEYS_LEADERBOARD_1010_CLASSIC = new string[] {  "YOUR_LEADERBOARD_1010_CLASSIC_ID" };

    public static string[] KEYS_LEADERBOARD_1010_BOMB = new string[] {  "YOUR_LEADERBOARD_1010_BOMB_ID" };

    public static string[] KEYS_LEADERBOARD_1010_ROTATE = new string[] { "YOUR_LEADERBOARD_1010_ROTATE_ID" };

    public static string[] KEYS_LEADERBOARD_1010_HARD = new string[] {  "YOUR_LEADERBOARD_1010_HARD_ID" };
}
