using TheNextFlow.UnityPlugins;
using UnityEngine;

/// <summary>
/// Asks the player to rate the game; GlobalServices.ShowRateUs decides when, after enough games.
/// </summary>
public class RateManager : MonoBehaviour
{
    /// <summary>
    /// "Rate" opens the store page and, like the rate buttons, marks the game as rated so it is not
    /// asked again; "Later" leaves it to a later run.
    /// </summary>
    public void RateGame()
    {
        MobileNativePopups.OpenAlertDialog(Application.productName, "Enjoying the game? Please take a moment to rate it!", "Rate", "Later",
        delegate ()
        {
            Application.OpenURL("market://details?id=" + Application.identifier);
            PlayerPrefs.SetInt(GlobalServices.KEY_DID_RATE_US, 1);
        },
        delegate ()
        {
        });
    }
}
