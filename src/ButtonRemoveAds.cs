using UnityEngine;
using TheNextFlow.UnityPlugins;
using UnityEngine.UI;

public class ButtonRemoveAds : ButtonFunction
{

    // Start is called before the first frame update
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
        base.OnClick();

        // isAdmobEnable true means ads are still on and can be bought off; otherwise the purchase
        // is already owned, so only an alert shows.
        if (GameData.GetSharedGamedata().isAdmobEnable)
        {
            GlobalServices.shareInstance.inAppPurchaser.BuyRemoveAds();
        }
        else
        {
            MobileNativePopups.OpenAlertDialog(Application.productName, "All ads removed!", "OK", delegate ()
            {
            });
        }        
    }
}
