// Stand-in for the Chartboost SDK, an ad service: no ads are fetched or shown. It keeps which ad
// types are cached, asks shouldDisplay… before an ad "plays", and ends the ad on the next frame
// with the events the SDK raises. CreateWithAppId's object finishes initializing on the next frame.
using System;
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation();
    }

    public enum CBImpressionError
    {
        Internal,
        NoAdFound
    }

    public class Chartboost : MonoBehaviour
    {
        public static event Action<bool> didInitialize;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didDismissRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        public static event Func<CBLocation, bool> shouldDisplayInterstitial;
        public static event Func<CBLocation, bool> shouldDisplayRewardedVideo;

        /// <summary>
        /// Set by the host: the viewer closes the next rewarded videos before their end.
        /// </summary>
        public static bool viewerClosesVideoEarly;

        private static Chartboost sInstance;
        private static bool sInitialized;
        private static bool sHasRewardedVideo;
        private static bool sHasInterstitial;
        private static Action sPlaying;

        public static void CreateWithAppId(string appId, string appSignature)
        {
            if (sInstance != null)
                return;
            GameObject go = new GameObject("Chartboost");
            DontDestroyOnLoad(go);
            sInstance = go.AddComponent<Chartboost>();
        }

        public static bool isInitialized() { return sInitialized; }
        public static bool hasRewardedVideo(CBLocation location) { return sHasRewardedVideo; }
        public static bool hasInterstitial(CBLocation location) { return sHasInterstitial; }
        /// <summary>
        /// Caching succeeds at once in this stub and raises nothing, whereas the Chartboost SDK
        /// fetches the ad in the background and then raises didCache… or didFailToLoad….
        /// </summary>
        public static void cacheRewardedVideo(CBLocation location) { sHasRewardedVideo = true; }
        public static void cacheInterstitial(CBLocation location) { sHasInterstitial = true; }

        public static void showRewardedVideo(CBLocation location)
        {
            if (!sHasRewardedVideo)
            {
                if (didFailToLoadRewardedVideo != null)
                    didFailToLoadRewardedVideo(location, CBImpressionError.NoAdFound);
                return;
            }
            if (shouldDisplayRewardedVideo != null && !shouldDisplayRewardedVideo(location))
                return;
            sHasRewardedVideo = false;
            bool closedEarly = viewerClosesVideoEarly;
            sPlaying = delegate
            {
                // The reward is always 0 in this stub, where the SDK passes the amount set up for
                // the ad.
                if (!closedEarly && didCompleteRewardedVideo != null)
                    didCompleteRewardedVideo(location, 0);
                if (didDismissRewardedVideo != null)
                    didDismissRewardedVideo(location);
            };
        }

        public static void showInterstitial(CBLocation location)
        {
            if (!sHasInterstitial)
            {
                if (didFailToLoadInterstitial != null)
                    didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
                return;
            }
            if (shouldDisplayInterstitial != null && !shouldDisplayInterstitial(location))
                return;
            sHasInterstitial = false;
            sPlaying = delegate
            {
                if (didDismissInterstitial != null)
                    didDismissInterstitial(location);
            };
        }

        private void Update()
        {
            if (!sInitialized)
            {
                sInitialized = true;
                if (didInitialize != null)
                    didInitialize(true);
            }
            if (sPlaying != null)
            {
                Action playing = sPlaying;
                sPlaying = null;
                playing();
            }
        }
    }
}
