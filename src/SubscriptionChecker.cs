using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The no-ads subscription. Only Purchaser.ProcessPurchase, on a sold subscription product,
/// stores an end date; the subscription is in force until that date passes.
/// </summary>
public static class SubscriptionChecker
{
    const string KEY_SUBSCRIPTION_END_DATE = "SubscriptionEndDate";

    static bool? current;

    /// <summary>
    /// Whether a subscription was in force at the last check, purchase or expiry test; the first
    /// read checks the stored end date.
    /// </summary>
    public static bool anySubscription
    {
        get
        {
            if (current == null)
            {
                DateTime endDate;
                current = TryGetEndDate(out endDate) && DateTime.UtcNow < endDate;
            }
            return current.Value;
        }
        private set
        {
            current = value;
        }
    }

    public static bool HasSupscription()
    {
        return anySubscription;
    }

    /// <summary>
    /// True when no end date is stored or it has passed; a lapsed subscription stops counting.
    /// </summary>
    public static bool IsSubscriptionExpired()
    {
        DateTime endDate;
        bool expired = !TryGetEndDate(out endDate) || DateTime.UtcNow >= endDate;
        if (expired)
        {
            anySubscription = false;
        }
        return expired;
    }

    /// <summary>
    /// Reads the stored end date at start-up; while it is in force the ads are taken down.
    /// </summary>
    public static bool VerifySubscription()
    {
        anySubscription = !IsSubscriptionExpired();
        if (anySubscription)
        {
            RemoveAdsForSubscription();
        }
        return anySubscription;
    }

    /// <summary>
    /// Extends the end date by the product's term, from now or from the current end date if that
    /// is later. Ids that are no subscription product change nothing.
    /// </summary>
    public static void SetNewSubscriptionEndDate(string productId)
    {
        int months;
        if (productId == null)
        {
            return;
        }
        else if (productId == VersionConfig.KEY_IP_SUBS_1_MONTH)
        {
            months = 1;
        }
        else if (productId == VersionConfig.KEY_IP_SUBS_3_MONTHS)
        {
            months = 3;
        }
        else if (productId == VersionConfig.KEY_IP_SUBS_1_YEAR)
        {
            months = 12;
        }
        else
        {
            return;
        }
        DateTime endDate;
        DateTime start = DateTime.UtcNow;
        if (TryGetEndDate(out endDate) && endDate > start)
        {
            start = endDate;
        }
        endDate = start.AddMonths(months);
        PlayerPrefs.SetString(KEY_SUBSCRIPTION_END_DATE, endDate.Ticks.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.Save();
        anySubscription = true;
        RemoveAdsForSubscription();
    }

    /// <summary>
    /// Buying the permanent ad removal makes the subscription moot, so its record is dropped.
    /// </summary>
    public static void ClearAllSubscriptions()
    {
        PlayerPrefs.DeleteKey(KEY_SUBSCRIPTION_END_DATE);
        anySubscription = false;
    }

    static bool TryGetEndDate(out DateTime endDate)
    {
        endDate = DateTime.MinValue;
        long ticks;
        if (!PlayerPrefs.HasKey(KEY_SUBSCRIPTION_END_DATE) ||
            !long.TryParse(PlayerPrefs.GetString(KEY_SUBSCRIPTION_END_DATE), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks) ||
            ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks)
        {
            return false;
        }
        endDate = new DateTime(ticks, DateTimeKind.Utc);
        return true;
    }

    static void RemoveAdsForSubscription()
    {
        if (GlobalServices.shareInstance != null && GlobalServices.shareInstance.admob != null)
        {
            GlobalServices.shareInstance.admob.RemoveAdsSubscription();
        }
    }
}
