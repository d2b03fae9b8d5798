/*
 * Main-menu pop-up panel that grows in at the height of the settings button and shrinks away
 * before destroying itself.
 */
using DG.Tweening;
using TheNextFlow.UnityPlugins;
using UnityEngine;

public class CanvasMainMenuPopUp : MonoBehaviour
{
    public GameObject panelButtonsObj;
    public static float yPanel;

    void Awake()
    {
        GetComponent<Canvas>().worldCamera = Camera.main;
    }

    void Start()
    {
        // Starts at zero scale so the panel grows to full size over 0.2 s.
        panelButtonsObj.transform.localScale = Vector3.zero;
        Vector3 temp = panelButtonsObj.transform.position;
        // yPanel is the settings button's world y, stored by CanvasMainMenu.Start; if that never
        // ran, it stays 0.
        temp.y = yPanel;
        panelButtonsObj.transform.position = temp;

        panelButtonsObj.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.Linear);
    }

    void Update()
    {
    }

    public void ButtonRemoveAds()
    {
        if (GameData.GetSharedGamedata().isAdmobEnable)
        {
            GlobalServices.shareInstance.inAppPurchaser.BuyRemoveAds();
            FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "home_click_remove_ads"); FirebaseTracker.LogPressButton("home_remove_ads");
        }
        else
        {
            MobileNativePopups.OpenAlertDialog(Application.productName, "All ads removed!", "OK", () =>
            {

            });
        }
    }

    public void ButtonFacebook()
    {

    }

    public void ButtonTwitter()
    {

    }

    public void ButtonFreeTips()
    {
    }

    public void ButtonClose()
    {
        // Destroying in OnComplete lets the 0.2 s shrink finish first, and removes the whole
        // pop-up, not just the panel.
        panelButtonsObj.transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.Linear).OnComplete(
            DestroyMe
        );
    }

    void DestroyMe()
    {
        Destroy(gameObject);
    }

}
