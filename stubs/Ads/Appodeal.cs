// Stand-in for the Appodeal ads SDK: an ad type is loaded once initialised, and a shown video
// answers its listener at once (a test may have rewarded videos closed before their end). State
// is static, so tests can inspect it.
using System;
using UnityEngine;

namespace AppodealAds.Unity.Common
{
    public interface IAppodealAdsClient
    {
        void disableLocationPermissionCheck();
        void confirm(int adTypes);
        void initialize(string appKey, int adTypes);
        void setRewardedVideoCallbacks(IRewardedVideoAdListener listener);
        void setBannerCallbacks(IBannerAdListener listener);
        void setSkippableVideoCallbacks(ISkippableVideoAdListener listener);
        bool show(int adTypes);
        void hide(int adTypes);
        bool isLoaded(int adTypes);
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded();
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(int amount, string name);
        void onRewardedVideoClosed();
    }

    public interface ISkippableVideoAdListener
    {
        void onSkippableVideoLoaded();
        void onSkippableVideoFailedToLoad();
        void onSkippableVideoShown();
        void onSkippableVideoFinished();
        void onSkippableVideoClosed();
    }
}

namespace AppodealAds.Unity.Api
{
    using AppodealAds.Unity.Common;

    /// <summary>Static API over the client from the project's factory.</summary>
    public static class Appodeal
    {
        public const int BANNER = 1, BANNER_BOTTOM = 2, REWARDED_VIDEO = 4, SKIPPABLE_VIDEO = 8;

        private static IAppodealAdsClient m_client;
        private static IAppodealAdsClient Client => m_client ?? (m_client = AppodealAdsClientFactory.GetAppodealAdsClient());

        public static void disableLocationPermissionCheck() => Client.disableLocationPermissionCheck();
        public static void confirm(int adTypes) => Client.confirm(adTypes);
        public static void initialize(string appKey, int adTypes) => Client.initialize(appKey, adTypes);
        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener l) => Client.setRewardedVideoCallbacks(l);
        public static void setBannerCallbacks(IBannerAdListener l) => Client.setBannerCallbacks(l);
        public static void setSkippableVideoCallbacks(ISkippableVideoAdListener l) => Client.setSkippableVideoCallbacks(l);
        public static bool show(int adTypes) => Client.show(adTypes);
        public static void hide(int adTypes) => Client.hide(adTypes);
        public static bool isLoaded(int adTypes) => Client.isLoaded(adTypes);
    }
}

namespace AppodealAds.Unity.Android
{
    using AppodealAds.Unity.Api;
    using AppodealAds.Unity.Common;

    /// <summary>BANNER_BOTTOM (a banner position) counts as BANNER throughout.</summary>
    public class AndroidAppodealClient : IAppodealAdsClient
    {
        private static int m_initialised, m_unloaded;
        private static IRewardedVideoAdListener m_rewarded;
        private static IBannerAdListener m_banner;
        private static ISkippableVideoAdListener m_skippable;

        /// <summary>True while the banner is on screen.</summary>
        public static bool BannerShown { get; private set; }

        /// <summary>Test hook: the player closes rewarded videos before their end.</summary>
        public static bool CloseBeforeEnd;

        /// <summary>Test hook: marks ad types loaded (initialising them) or not loaded.</summary>
        public static void SetLoaded(int adType, bool loaded)
        {
            adType = Kind(adType);
            if (loaded)
            {
                m_initialised |= adType;
            }
            m_unloaded = loaded ? m_unloaded & ~adType : m_unloaded | adType;
        }

        public void disableLocationPermissionCheck() { } // no permission is asked
        public void confirm(int adTypes) { } // no ad type needs consent here
        /// <summary>
        /// The app key is ignored in this stub, whereas the Appodeal SDK uses it to identify the
        /// app.
        /// </summary>
        public void initialize(string appKey, int adTypes) => m_initialised |= Kind(adTypes);
        public void setRewardedVideoCallbacks(IRewardedVideoAdListener l) => m_rewarded = l;
        public void setBannerCallbacks(IBannerAdListener l) => m_banner = l;
        public void setSkippableVideoCallbacks(ISkippableVideoAdListener l) => m_skippable = l;

        public bool isLoaded(int adTypes)
        {
            adTypes = Kind(adTypes);
            return adTypes != 0 && (m_initialised & adTypes) == adTypes && (m_unloaded & adTypes) == 0;
        }

        /// <summary>Shows each given type that is loaded; false when none was.</summary>
        public bool show(int adTypes)
        {
            adTypes = Kind(adTypes);
            bool banner = Shows(adTypes, Appodeal.BANNER, "banner");
            if (banner)
            {
                BannerShown = true;
                Call(m_banner, l => l.onBannerShown());
            }
            bool rewarded = Shows(adTypes, Appodeal.REWARDED_VIDEO, "rewarded video");
            if (rewarded)
            {
                Call(m_rewarded, l => l.onRewardedVideoShown());
                if (!CloseBeforeEnd)
                {
                    // The reward is always 1 named "reward" in this stub, whereas the Appodeal SDK
                    // reports the amount and currency set for the placement.
                    Call(m_rewarded, l => l.onRewardedVideoFinished(1, "reward"));
                }
                Call(m_rewarded, l => l.onRewardedVideoClosed());
            }
            bool skippable = Shows(adTypes, Appodeal.SKIPPABLE_VIDEO, "skippable video");
            if (skippable)
            {
                Call(m_skippable, l => l.onSkippableVideoShown());
                Call(m_skippable, l => l.onSkippableVideoFinished());
                Call(m_skippable, l => l.onSkippableVideoClosed());
            }
            return banner || rewarded || skippable;
        }

        public void hide(int adTypes)
        {
            if ((Kind(adTypes) & Appodeal.BANNER) != 0 && BannerShown)
            {
                BannerShown = false;
                Console.WriteLine("[ads] banner hidden");
            }
        }

        private static int Kind(int adTypes) =>
            (adTypes & Appodeal.BANNER_BOTTOM) != 0 ? (adTypes & ~Appodeal.BANNER_BOTTOM) | Appodeal.BANNER : adTypes;

        private bool Shows(int adTypes, int adType, string label)
        {
            if ((adTypes & adType) == 0 || !isLoaded(adType))
            {
                return false;
            }
            Console.WriteLine("[ads] " + label);
            return true;
        }

        /// <summary>A listener's exception is logged, as the engine does, and the SDK goes on.</summary>
        private static void Call<T>(T listener, Action<T> callback) where T : class
        {
            try
            {
                if (listener != null)
                {
                    callback(listener);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
