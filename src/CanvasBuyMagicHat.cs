/*
 * Runs the magic hat shop panel. It pauses the game while the panel is shown and resumes it when
 * the panel is hidden. Its buttons start a three-hat purchase or a remove-ads purchase, open the
 * hat tutorial for the current board type, or close the panel, and each press is logged to
 * Firebase.
 */
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.UI;


public class CanvasBuyMagicHat : CanvasGame
{
    /// <summary>
    /// This is set in Awake, so the most recently created panel is the one that other code reaches.
    /// </summary>
    public static CanvasBuyMagicHat instance;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    public override void Start()
    {
        base.Start();

        // Passing true includes inactive buttons, so hidden ones are also resized to the native
        // size of their sprite.
        Button[] buttons = GetComponentsInChildren<Button>(true);
        foreach (Button button in buttons)
        {
            button.GetComponent<Image>().SetNativeSize();
        }
    }

    public override void DidShowPanelMain()
    {
        base.DidShowPanelMain();
        PauseGame();
    }

    public override void DidHidePanelMain()
    {
        base.DidHidePanelMain();
        ResumeGame();
    }

    public void ButtonBuyMagicHat()
    {
        GlobalServices.shareInstance.inAppPurchaser.Buy3MagicHats();

        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "magic_hat_menu_click_buy");

        FirebaseTracker.LogPressButton("hat_menu_buy_hats");

    }

    public void ButtonNoAds()
    {
        // The purchase is offered only while ads are still enabled; otherwise the player just gets
        // an alert that ads are already removed.
        if (GameData.GetSharedGamedata().isAdmobEnable)
        {
            GlobalServices.shareInstance.inAppPurchaser.BuyRemoveAds();

            FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "magic_hat_menu_click_remove_ads");

            FirebaseTracker.LogPressButton("hat_menu_buy_remove_ads");
        }
        else
        {
            MobileNativePopups.OpenAlertDialog(Application.productName, "All ads removed!", "OK", () =>
            {

            });
        }

    }

    public void ButtonBack()
    {
        HidePanelMain();

        FirebaseTracker.LogEvent(VersionConfig.PREFIX + "magic_hat_menu_click_back");

        FirebaseTracker.LogPressButton("hat_menu_back");
    }

    public void ButtonQuestion()
    {
        // The tutorial prefab comes from whichever game controller matches the current board type,
        // hex or not.
        if (GameData.GetSharedGamedata().isHex)
        {
            Instantiate(GameControllerHex.instance.canvasMagicHatTutorialPrefab);
        }
        else
        {
            Instantiate(GameController.instance.canvasMagicHatTutorialPrefab);
        }

        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "magic_hat_menu_click_tutorial");

        FirebaseTracker.LogPressButton("hat_menu_tutorial");
    }

}
