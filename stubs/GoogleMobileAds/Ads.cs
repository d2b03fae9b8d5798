// Stand-in for Google Mobile Ads, the older API (GoogleMobileAds.Api): banner, interstitial and rewarded video. Ads load
// on request (OnAdLoaded on the next frame); a shown ad opens at once and closes on the next frame.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        internal static BannerView shown;
        readonly string adUnitId;
        bool destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        /// <summary>
        /// Never raised in this stub, here or in the other two ad classes; the real SDK raises it
        /// when an ad request fails.
        /// </summary>
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        /// Host side: whether a banner is on the screen.
        public static bool Visible
        {
            get { return shown != null; }
        }

        /// <summary>
        /// adSize and position are ignored in this stub, unlike the real SDK, which lays the banner
        /// out with them.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
        }

        /// A loaded banner shows itself.
        public void LoadAd(AdRequest request)
        {
            AllInOneMainThreadDispatcher.Later(() =>
            {
                if (destroyed)
                {
                    return;
                }
                shown = this;
                Debug.Log("[ads] banner shown " + adUnitId);
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Hide()
        {
            if (shown == this)
            {
                shown = null;
                Debug.Log("[ads] banner hidden");
            }
        }

        public void Destroy()
        {
            Hide();
            destroyed = true;
        }
    }

    public class InterstitialAd
    {
        /// Host side: interstitials shown so far.
        public static int ShownCount;
        readonly string adUnitId;
        bool loaded;
        bool destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            AllInOneMainThreadDispatcher.Later(() =>
            {
                if (destroyed)
                {
                    return;
                }
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            ShownCount++;
            Debug.Log("[ads] interstitial shown " + adUnitId);
            AllInOneMainThreadDispatcher.Later(() =>
            {
                Debug.Log("[ads] interstitial closed");
                if (!destroyed)
                {
                    OnAdClosed?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        public void Destroy()
        {
            destroyed = true;
            loaded = false;
        }
    }

    public class RewardBasedVideoAd
    {
        /// Host side: rewarded videos shown so far.
        public static int ShownCount;
        /// Host side: the videos shown are closed before their end, with no reward.
        public static bool ClosedEarly;
        static RewardBasedVideoAd instance;
        string adUnitId;
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        internal static void Forget()
        {
            instance = null;
            ShownCount = InterstitialAd.ShownCount = 0;
            ClosedEarly = false;
            BannerView.shown = null;
        }

        public static RewardBasedVideoAd Instance
        {
            get { return instance ?? (instance = new RewardBasedVideoAd()); }
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            AllInOneMainThreadDispatcher.Later(() =>
            {
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// Opens and starts at once; on the next frame grants the reward (unless ClosedEarly), then closes.
        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            ShownCount++;
            Debug.Log("[ads] rewarded video shown " + adUnitId);
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            AllInOneMainThreadDispatcher.Later(() =>
            {
                Debug.Log(ClosedEarly ? "[ads] rewarded video closed early" : "[ads] rewarded video rewarded and closed");
                if (!ClosedEarly) OnAdRewarded?.Invoke(this, new Reward());
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
