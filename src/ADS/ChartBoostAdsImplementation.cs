/*
 * Wraps the Chartboost SDK as one ad provider. After initialization it caches a rewarded video and
 * an interstitial at the default location and subscribes to the SDK callbacks. Showing prefers a
 * rewarded video over an interstitial and records the zone. The SDK's display and dismissal
 * callbacks then use that zone to raise the start and finish events, and audio stays paused while
 * an ad is displayed.
 */
using UnityEngine;
using System;
using ChartboostSDK;

namespace ADS {
    public class ChartBoostAdsImplementation : IAdsImplementation {

        public event System.Action<string> OnAdsStarted;
        public event System.Action<bool, string> OnAdsFinished;

        private readonly int _priority;

        /// <summary>
        /// Zone of the ad this instance asked to show; null means no show is pending, and finish
        /// callbacks are ignored then.
        /// </summary>
        private string _lastZoneName;

        public ChartBoostAdsImplementation(int priority) {
            _priority = priority;
            Chartboost.CreateWithAppId(ChartBoostConsts.APP_ID, ChartBoostConsts.APP_SIGNATURE);
            // When the SDK already reports itself initialized, setup runs at once instead of
            // waiting for didInitialize.
            if (Chartboost.isInitialized()) {
                OnInitComplete(true);
            } else {
                Chartboost.didInitialize += OnInitComplete;
            }
        }

        /// <summary>
        /// Unsubscribes the SDK handlers that OnInitComplete added and unpauses audio; only
        /// OnInitComplete subscribes them again.
        /// </summary>
        public void Clear() {
            _lastZoneName = null;
            AudioListener.pause = false;

            Chartboost.didDismissInterstitial -= this.OnDismissInterstitial;
            Chartboost.didCompleteRewardedVideo -= OnRewardedVideoComplete;
            Chartboost.didDismissRewardedVideo -= OnDismissRewardedVideo;
            Chartboost.didFailToLoadInterstitial -= OnFailToLoad;
            Chartboost.didFailToLoadRewardedVideo -= OnFailToLoad;
            Chartboost.shouldDisplayInterstitial -= OnShouldDisplay;
            Chartboost.shouldDisplayRewardedVideo -= OnShouldDisplay;
        }
        // Interface member
        public bool IsAdsAvailable(string zoneName) {
            // zoneName is not used: availability is checked at the default location only, and it
            // is false until the SDK is initialized.
            if (Chartboost.isInitialized()) {
                if (Chartboost.hasRewardedVideo(CBLocation.Default)) {
                    return true;
                }
                if (Chartboost.hasInterstitial(CBLocation.Default)) {
                    return true;
                }
            }
            return false;
        }

        // Interface member
        public bool ShowAds(string zoneName) {
            Log("ShowAds");
            if (Chartboost.hasRewardedVideo(CBLocation.Default)) {
                _lastZoneName = zoneName;
                Chartboost.showRewardedVideo(CBLocation.Default);
                return true;
            }
            // No rewarded video is ready, so one is requested for a later call before the
            // interstitial is tried. When neither is ready, both are requested and false is
            // returned without recording the zone.
            Chartboost.cacheRewardedVideo(CBLocation.Default);
            if (Chartboost.hasInterstitial(CBLocation.Default)) {
                _lastZoneName = zoneName;
                Chartboost.showInterstitial(CBLocation.Default);
                return true;
            }
            Chartboost.cacheInterstitial(CBLocation.Default);
            return false;
        }

        public int priority {
            get {
                return _priority;
            }
        }
        private void OnInitComplete(bool success) {
            Log("OnInitComplete " + success);
            // Removes itself, so the setup below runs once per subscription.
            Chartboost.didInitialize -= OnInitComplete;
            if (success) {
                Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.Default);
                Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
                Chartboost.didDismissInterstitial += this.OnDismissInterstitial;
                Chartboost.didCompleteRewardedVideo += OnRewardedVideoComplete;
                Chartboost.didDismissRewardedVideo += OnDismissRewardedVideo;
                Chartboost.didFailToLoadInterstitial += OnFailToLoad;
                Chartboost.didFailToLoadRewardedVideo += OnFailToLoad;
                Chartboost.shouldDisplayInterstitial += OnShouldDisplay;
                Chartboost.shouldDisplayRewardedVideo += OnShouldDisplay;
            }
        }

        private void OnDismissInterstitial(CBLocation location) {
            Log("OnDismissInterstitial");
            AudioListener.pause = false;
            FinishShowAds(true);
        }
        /// <summary>
        /// A dismissed rewarded video reports failure; if OnRewardedVideoComplete has already
        /// reported success, the zone is null by now and this call reports nothing.
        /// </summary>
        private void OnDismissRewardedVideo(CBLocation location) {
            Log("OnDismissRewardedVideo");
            AudioListener.pause = false;
            FinishShowAds(false);
        }

        /// <summary>
        /// Reports success without unpausing audio; the dismissal callback does that.
        /// </summary>
        private void OnRewardedVideoComplete(CBLocation location, int coins) {
            Log("OnRewardedVideoComplete");
            FinishShowAds(true);
        }

        private void OnFailToLoad(CBLocation location, CBImpressionError error) {
            Log("OnFailToLoad " + error);
        }

        /// <summary>
        /// Returning true lets the SDK display the ad; the start event carries the zone recorded by
        /// ShowAds.
        /// </summary>
        private bool OnShouldDisplay(CBLocation location) {
            Log("OnShouldDisplay");
            AudioListener.pause = true;
            OnAdsStarted.Call(_lastZoneName);
            return true;
        }

        private void FinishShowAds(bool success) {
            Log("FinishShowAds " + success);
            if (string.IsNullOrEmpty(_lastZoneName)) {
                // Should be show only outside started chartboost ads, so we don't need to processing
                return;
            }
            // Clearing the zone after reporting means only the first finish callback for a show
            // reaches listeners; for example, completion followed by dismissal of one rewarded
            // video gives a single true.
            OnAdsFinished.Call(success, _lastZoneName);
            _lastZoneName = null;
        }

        private static void Log(string msg) {
            Debug.LogFormat("[ChartBoostAdsImplementation] {0}", msg);
        }
    }
}
