// Stand-in for Google Mobile Ads, the older API (GoogleMobileAds.Api): requests, sizes, positions and event arguments.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>
        /// Only writes the app id to the log; the real call starts the Mobile Ads SDK.
        /// </summary>
        public static void Initialize(string appId)
        {
            UnityEngine.Debug.Log("[ads] initialized " + appId);
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize SmartBanner = new AdSize(0, 0);

        readonly int width;
        readonly int height;

        public AdSize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public enum AdPosition
    {
        Bottom
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
    }
}
