using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using TheNextFlow.UnityPlugins;

/// <summary>
/// Unity IAP listener for this game's products. The store references are static, so every instance
/// shares one controller and later instances skip setup.
/// </summary>
public class Purchaser : MonoBehaviour , IStoreListener
{
    /// <summary>
    /// Null until OnInitialized runs. It is set together with m_StoreExtensionProvider and never
    /// cleared here.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static UnityEngine.Purchasing.IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
    /// <summary>
    /// Set true only by RemoveAds, whether that came from a purchase or from a
    /// duplicate-transaction failure.
    /// </summary>
    public static bool didRestore = false;

    // General product identifiers for the consumable, non-consumable, and subscription products.
    public static string kProductIDConsumable = "consumable";
    public static string kProductIDNonConsumable = "nonconsumable";
    public static string kProductIDSubscription = "subscription";

    /// <summary>
    /// Optional. RemoveAds invokes it after ads are switched off and skips it when unset.
    /// </summary>
    public DidRemoveAds myDidRemoveAdsDelegate;

    // define our delegate type
    public delegate void DidRemoveAds();

    void Awake()
    {
    }

    public static IStoreController GetStoreController() 
    {
        return m_StoreController;
    }

    public static IExtensionProvider GetExtensionProvider() 
    {
        return m_StoreExtensionProvider;
    }

    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Repeat calls return early once both references are set. The 3-hat and remove-ads products
    /// are always registered; the others only when their key is non-null. An unregistered id is not
    /// found by WithID later.
    /// </summary>
    public void InitializePurchasing() 
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are already initialized; we same exit.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier.
        builder.AddProduct(VersionConfig.KEY_IP_3_MAGIC_HATS, UnityEngine.Purchasing.ProductType.Consumable);
        builder.AddProduct(VersionConfig.KEY_IP_REMOVE_ADS, UnityEngine.Purchasing.ProductType.NonConsumable);

        // A null key leaves the product out of this configuration. Its ProcessPurchase branch then
        // never matches, since ordinal equality with null is false.
        if (VersionConfig.KEY_IP_15_MAGIC_HATS != null)
        {
            builder.AddProduct(VersionConfig.KEY_IP_15_MAGIC_HATS, UnityEngine.Purchasing.ProductType.Consumable);
        }
        if (VersionConfig.KEY_IP_30_MAGIC_HATS != null)
        {
            builder.AddProduct(VersionConfig.KEY_IP_30_MAGIC_HATS, UnityEngine.Purchasing.ProductType.Consumable);
        }
        if (VersionConfig.KEY_IP_50_MAGIC_HATS != null)
        {
            builder.AddProduct(VersionConfig.KEY_IP_50_MAGIC_HATS, UnityEngine.Purchasing.ProductType.Consumable);
        }
        // Add subscription products.
        if (VersionConfig.KEY_IP_SUBS_1_MONTH != null)
        {
            builder.AddProduct(VersionConfig.KEY_IP_SUBS_1_MONTH, UnityEngine.Purchasing.ProductType.Subscription);
        }
        if (VersionConfig.KEY_IP_SUBS_3_MONTHS != null)
        {
            builder.AddProduct(VersionConfig.KEY_IP_SUBS_3_MONTHS, UnityEngine.Purchasing.ProductType.Subscription);
        }
        if (VersionConfig.KEY_IP_SUBS_1_YEAR != null)
        {
            builder.AddProduct(VersionConfig.KEY_IP_SUBS_1_YEAR, UnityEngine.Purchasing.ProductType.Subscription);
        }

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    public bool IsInitialized ()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Precondition: initialization has completed, because m_StoreController is null before
    /// OnInitialized and is dereferenced unchecked here.
    /// </summary>
    public Product GetProduct (string productId)
    {
        return m_StoreController.products.WithID(productId);
    }

    public void Buy3MagicHats()
    {
        // Buy the consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(VersionConfig.KEY_IP_3_MAGIC_HATS);
    }

    public void BuyRemoveAds()
    {
        BuyProductID(VersionConfig.KEY_IP_REMOVE_ADS);
    }


    /// <summary>
    /// The purchase result arrives later in ProcessPurchase or OnPurchaseFailed. Both analytics
    /// events below fire on every call, including the not-initialized and not-available paths.
    /// </summary>
    public void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Utilities.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
                // Interstitials stay off while the store flow is open. ProcessPurchase and
                // OnPurchaseFailed turn them back on.
                GlobalServices.shareInstance.canShowInterstitial = false;
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Utilities.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            Utilities.Log("BuyProductID FAIL. Not initialized.");
        }
        // Dots become underscores in event names, e.g. "a.b.hats" gives "shop_click_a_b_hats"
        // after the prefix. productId must be non-null here.
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "shop_click_" + productId.Replace('.', '_'));
        FirebaseTracker.LogPressButton("shop_" + productId.Replace('.', '_'));
    }

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if ( !IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Utilities.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Utilities.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Utilities.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Utilities.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) 
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Utilities.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
        // Subscription state is checked on both init outcomes, so it is verified even when the
        // store could not be reached.
        GameData data = GameData.GetSharedGamedata();
        if (VersionConfig.SUBSCRIPTION && data.isAdmobEnable)
        {
            bool havesubs = SubscriptionChecker.VerifySubscription();
            Utilities.Log("haveSubscription " + havesubs.ToString());
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Utilities.Log("OnInitializeFailed InitializationFailureReason:" + error);
        GameData data = GameData.GetSharedGamedata();
        if (VersionConfig.SUBSCRIPTION && data.isAdmobEnable)
        {
            bool havesubs = SubscriptionChecker.VerifySubscription();
            Utilities.Log("haveSubscription " + havesubs.ToString());
        }
    }

    /// <summary>
    /// Ids are matched with ordinal comparison. Complete is always returned, even for unrecognized
    /// ids, so the store will not redeliver; any grant must finish before the return.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) 
    {
        // Stays 0 except for the four hat packs, so the hat update below runs only for them.
        int numSuperScore = 0;
        // A consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, VersionConfig.KEY_IP_3_MAGIC_HATS, StringComparison.Ordinal))
        {
            Utilities.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            numSuperScore = 3;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, VersionConfig.KEY_IP_15_MAGIC_HATS, StringComparison.Ordinal))
        {
            Utilities.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            numSuperScore = 15;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, VersionConfig.KEY_IP_30_MAGIC_HATS, StringComparison.Ordinal))
        {
            Utilities.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            numSuperScore = 30;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, VersionConfig.KEY_IP_50_MAGIC_HATS, StringComparison.Ordinal))
        {
            Utilities.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            numSuperScore = 50;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, VersionConfig.KEY_IP_REMOVE_ADS, StringComparison.Ordinal))
        {
            Utilities.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            RemoveAds();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, VersionConfig.KEY_IP_SUBS_1_MONTH, StringComparison.Ordinal) || String.Equals(args.purchasedProduct.definition.id, VersionConfig.KEY_IP_SUBS_3_MONTHS, StringComparison.Ordinal) || String.Equals(args.purchasedProduct.definition.id, VersionConfig.KEY_IP_SUBS_1_YEAR, StringComparison.Ordinal))
        {
            Utilities.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // We calculate the new end data
            SubscriptionChecker.SetNewSubscriptionEndDate(args.purchasedProduct.definition.id);
        }
        else
        {
            Utilities.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        if (numSuperScore > 0)
        {
            // The hat count is saved first. Then only one live controller is told, and the square
            // GameController takes precedence over the hex one.
            GameData.GetSharedGamedata().numMagicHat += numSuperScore;
            if (GameController.instance != null)
            {
                GameController.instance.BuyMagicHat();
            }
            else if (GameControllerHex.instance != null)
            {
                GameControllerHex.instance.BuyMagicHat();
            }
            // Tag lookup returns active objects only, so inactive counters are not updated here.
            GameObject[] numHatObjs = GameObject.FindGameObjectsWithTag("TextNumHat");
            foreach (GameObject o in numHatObjs)
            {
                TextMagicHat textMagicHat = o.GetComponent<TextMagicHat>();
                if (textMagicHat)
                {
                    textMagicHat.UpdateText();
                }
            }
        }
        // Re-enables interstitials for every processed purchase, matching the disable in
        // BuyProductID.
        GlobalServices.shareInstance.canShowInterstitial = true;
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// For remove-ads, a DuplicateTransaction failure means it is already owned, so ads are removed
    /// as if bought. Every other failure only re-enables interstitials.
    /// </summary>
    public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason) 
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Utilities.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        //otherwise user cancel process so DO NO disappear BUY OR RESTORE
        if (failureReason == PurchaseFailureReason.DuplicateTransaction && String.Equals(product.definition.id, VersionConfig.KEY_IP_REMOVE_ADS, StringComparison.Ordinal))
        {
            RemoveAds();
        }
        GlobalServices.shareInstance.canShowInterstitial = true;
    }

    /// <summary>
    /// Reached from ProcessPurchase and from the duplicate-transaction path, so it may run more
    /// than once, and each run shows the alert again.
    /// </summary>
    public void RemoveAds()
    {
        // remove all ads
        Utilities.Log("Purchaser RemoveAds");

        didRestore = true;

        GlobalServices.shareInstance.admob.RemoveAd(true);
        // Removing ads also wipes any stored subscription state.
        SubscriptionChecker.ClearAllSubscriptions();

        if (myDidRemoveAdsDelegate != null)
        {
            myDidRemoveAdsDelegate();
        }

        MobileNativePopups.OpenAlertDialog(Application.productName, "All ads removed!", "OK",
        () => {
        });
        ToggleTurnOffAds.DestroyInstance();
    }
}
