// Stand-in for the Appodeal ads plug-in: it initialises, reports the requested ad types loaded,
// and on show calls the registered listener as a finished video (or a closed interstitial) would,
// at the next frame. Banners are plain state. The rewarded and the non-skippable video are one ad
// type here, as on Android: the non-skippable listener hears the rewarded video's end.
using System;
using System.Collections.Generic;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Common
{
    public interface INonSkippableVideoAdListener
    {
        void onNonSkippableVideoLoaded();
        void onNonSkippableVideoFailedToLoad();
        void onNonSkippableVideoShown();
        void onNonSkippableVideoFinished();
        void onNonSkippableVideoClosed(bool finished);
    }

    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded(bool isPrecache);
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
    }
}

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        public const int NONE = 0;
        public const int INTERSTITIAL = 3;
        public const int BANNER = 4;
        public const int BANNER_BOTTOM = 8;
        public const int BANNER_TOP = 16;
        public const int BANNER_VIEW = 64;
        public const int REWARDED_VIDEO = 128;
        public const int NON_SKIPPABLE_VIDEO = REWARDED_VIDEO;
        public const int BANNER_HORIZONTAL_CENTER = -1;

        public enum LogLevel { None, Debug, Verbose }

        static int initialized;
        static INonSkippableVideoAdListener nonSkippableListener;
        static IInterstitialAdListener interstitialListener;

        /// <summary>Stand-in only: the ad types shown so far, in order.</summary>
        public static readonly List<int> Shown = new List<int>();
        public static bool IsBannerShown { get; private set; }

        public static void initialize(string appKey, int adTypes) { initialized |= adTypes; }
        public static void disableNetwork(string network) { }
        public static void setLogLevel(LogLevel log) { }
        public static void setNonSkippableVideoCallbacks(INonSkippableVideoAdListener listener) { nonSkippableListener = listener; }
        public static void setInterstitialCallbacks(IInterstitialAdListener listener) { interstitialListener = listener; }

        public static bool isLoaded(int adTypes)
        {
            return (initialized & adTypes) == adTypes && adTypes != NONE;
        }

        public static bool show(int adTypes)
        {
            if (!isLoaded(adTypes))
                return false;
            Shown.Add(adTypes);
            UnityEngine.Engine.Post(() =>
            {
                if (adTypes == NON_SKIPPABLE_VIDEO && nonSkippableListener != null)
                {
                    nonSkippableListener.onNonSkippableVideoShown();
                    nonSkippableListener.onNonSkippableVideoFinished();
                    nonSkippableListener.onNonSkippableVideoClosed(true);
                }
                else if (adTypes == INTERSTITIAL && interstitialListener != null)
                {
                    interstitialListener.onInterstitialShown();
                    interstitialListener.onInterstitialClosed();
                }
            });
            return true;
        }

        public static bool showBannerView(int YAxis, int XAxis, string placement)
        {
            IsBannerShown = true;
            return true;
        }

        public static void hideBannerView() { IsBannerShown = false; }
    }
}
