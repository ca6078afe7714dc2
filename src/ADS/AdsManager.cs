/*
 * Keeps a list of ad providers sorted by ascending priority value. Callers find the first provider
 * that has an ad for a zone and then show it by that index. Each provider's start and finish
 * events go through two protected virtual hooks, which raise this manager's own events without the
 * zone name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ADS {
    public abstract class AdsManager {

        public event System.Action OnAdsShowStart;
        public event System.Action<bool> OnAdsShowFinish;

        // note: list is const, it shouldn't changed
        private List<IAdsImplementation> mAdsByPriority;

        /// <summary>
        /// Create implementations here! Sort them after if need!
        /// </summary>
        /// <returns>Ads implementations</returns>
        protected abstract List<IAdsImplementation> CreateAdsImplementaionts();

        /// <summary>
        /// The abstract factory runs from this base constructor, so in a subclass it executes
        /// before that subclass's constructor body has assigned its own fields.
        /// </summary>
        public AdsManager() {
            mAdsByPriority = new List<IAdsImplementation>();
            mAdsByPriority.AddRange(CreateAdsImplementaionts());
            // The sort is ascending: with priorities 5 and 1, the provider with 1 lands at index 0
            // and is asked first.
            mAdsByPriority.Sort(SortAds);
            foreach (IAdsImplementation ad in mAdsByPriority) {
                AddListenersToAd(ad);
            }
        }

        public void Clear() {
            for (int i = 0; i < mAdsByPriority.Count; i++) {
                mAdsByPriority[i].Clear();
            }
        }


        /// <summary>
        /// Returns the index of the first provider, in sorted order, that reports an ad for the
        /// zone, or -1; that index is what ShowAds expects.
        /// </summary>
        public int GetAvaibleAdsId(string zoneName) {
            for (int i = 0; i < mAdsByPriority.Count; i++) {
                if (mAdsByPriority[i].IsAdsAvailable(zoneName)) {
                    return i;
                }
            }
            return -1;
        }

        public bool ShowAds(int id, string zoneName) {
            if (id < 0 || id >= mAdsByPriority.Count) {
                Debug.LogException(new System.Exception("Out of range exceprion"));
                return false;
            }
            return mAdsByPriority[id].ShowAds(zoneName);
        }

        /// <summary>
        /// Sending events
        /// To be callable for any ad. For correct processing all events should use it.
        /// </summary>
        /// <param name="zoneName"></param>
        protected virtual void OnAdsShowStartCall(string zoneName) {
            OnAdsShowStart.Call();
        }

        protected virtual void OnAdsShowFinishCall(bool adShown, string zoneName) {
            OnAdsShowFinish.Call(adShown);
        }

        private void AddListenersToAd(IAdsImplementation ad) {
            ad.OnAdsStarted += OnAdsShowStartCall;
            ad.OnAdsFinished += OnAdsShowFinishCall;
        }

        private static int SortAds(IAdsImplementation one, IAdsImplementation other) {
            return one.priority.CompareTo(other.priority);
        }
    }
}
