/*
 * Base for components that refresh their state either immediately or in a batch. In play mode, a
 * priority call adds the component to a static list and schedules one flush on the next
 * EventDispatcher Update. The flush runs the queued components sorted by ascending order.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Utils.Behaviours {

    public abstract class StateUpdater : MonoBehaviour {

        public bool applyOnStart;

        /// <summary>
        /// Loads data serialized under the field name priority into order.
        /// </summary>
        [FormerlySerializedAs("priority")]
        public int order;

        protected abstract void OnUpdateState();

        private void Start() {
            if (applyOnStart) {
                UpdateState(true);
            }
        }

        [ContextMenu("Update state")]
        public void UpdateState() {
            UpdateState(false);
        }

        public void UpdateState(bool priorityCall) {
            if (Application.isPlaying && priorityCall) {
                if (sQueue == null) {
                    sQueue = new System.Collections.Generic.List<StateUpdater>();
                }
                sQueue.Add(this);

                // UpdateQueue is a single static method, so the dispatcher's hash set keeps only
                // one scheduled flush however many components are queued.
                SingletonBehaviour<EventDispatcher>.instance.AddSingleCall(UpdateQueue);
            } else {
                OnUpdateState();
            }
        }

        private static System.Collections.Generic.List<StateUpdater> sQueue;

        private static void UpdateQueue() {
            sQueue.Sort(Sort);
            // Each update is caught and logged, so one failure does not skip the rest. A component
            // queued twice runs twice, and equal orders have no fixed sequence, since List.Sort is
            // unstable.
            for (int i = 0; i < sQueue.Count; ++i) {
                try {
                    sQueue[i].OnUpdateState();
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
            sQueue.Clear();
        }

        private static int Sort(StateUpdater one, StateUpdater other) {
            return one.order.CompareTo(other.order);
        }
    }
}
