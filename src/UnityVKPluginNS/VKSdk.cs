/*
 * Provides a single shared entry point to the VK plugin. The first access to instance creates a
 * persistent GameObject holding a VKMonoBehaviour and an Android communicator, and subscribes to
 * all of the communicator's events. Request and OpenShareDialog calls are numbered from one shared
 * counter, and any supplied callback is stored under that number. When the platform replies with
 * the number, PickCallback removes the entry and the handler invokes it once. Init, auth and token
 * events update the cached access token and initialized flag before being re-raised to the SDK's
 * own subscribers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityVKPluginNS {
    public class VKSdk {
        /// <summary>
        /// Set by the constructor itself, so instance returns the object built by new VKSdk() even
        /// though that expression's result is discarded.
        /// </summary>
        private static VKSdk sInstance;

        public event Action<VKAccessToken> OnTokenHasExpired;
        public event Action<VKAccessToken> OnReceivedNewToken;
        public event Action<bool, VKAccessToken> OnInitComplete;
        public event Action<bool, VKAccessToken> OnAuthComplete;

        private readonly IVKPlatform mPlatform;

        private GameObject mGameObject;
        private VKMonoBehaviour mMonoBehaviour;
        private VKAccessToken mAccessToken;
        private int mCallbackCounter;
        /// <summary>
        /// Holds two delegate types keyed by request ID: Action&lt;VKResponse, VKError&gt; for API
        /// requests and Action&lt;VKShareDialogResult&gt; for share dialogs. An entry lives from
        /// the outgoing call until the first reply for that ID.
        /// </summary>
        private Dictionary<int, object> mCallbacks;
        private bool mInitialized;
    
        private VKSdk() {
            sInstance = this;
            mCallbacks = new Dictionary<int, object>();
            mGameObject = new GameObject("VKMonoBehaviour");
            // Keeps the host object, and with it the communicator and its event wiring, across
            // scene loads.
            GameObject.DontDestroyOnLoad(mGameObject);
            mMonoBehaviour = mGameObject.AddComponent<VKMonoBehaviour>();
            // AddComponent runs the communicator's Awake, which renames this object to the
            // communicator's fixed name, so the name given above does not remain.
            mPlatform = mGameObject.AddComponent<Android.VKAndroidCommunicator>();

            mPlatform.OnApiError += HandleOnApiError;
            mPlatform.OnApiResponse += HandleOnApiResponse;
            mPlatform.OnReceivedNewToken += HandleOnReceivedNewToken;
            mPlatform.OnTokenHasExpired += HandleOnTokenHasExpired;
            mPlatform.OnShareDialogResult += HandleOnShareDialogResult;
            mPlatform.OnInitComplete += HandleOnInitComplete;
            mPlatform.OnAuthComplete += HandleOnAuthComplete;
        }

        public static VKSdk instance {
            get {
                if (sInstance == null) {
                    new VKSdk();
                }
                return sInstance;
            }
        }

        public VKMonoBehaviour monoBehaviour { get { return mMonoBehaviour; } }

        public void Init(string appID, string[] permissions)
        {
            // The flag is set only by a successful init reply. A failed init therefore allows Init
            // to be called again, and a second call made before the first reply is not blocked.
            if (initialized) {
                Debug.LogWarning("[VKSdk] already initialized");
                return;
            }
            mPlatform.Init(appID, permissions);
        }

        public bool initialized { get { return mInitialized; } }

        public void Authorize(string[] permissions)
        {
            mPlatform.Authorize(permissions);
        }

        public void ForceLogout()
        {
            mPlatform.ForceLogout();
            // The cached token is cleared at once rather than waiting for any platform event.
            mAccessToken = null;
        }

        public bool isLoggedIn { get { return mAccessToken != null; } }

        public VKAccessToken accessToken { get { return mAccessToken; } }

        
        public void Request(string method, IDictionary<string, string> parameters = null, Action<VKResponse, VKError> callback = null)
        {
            // The counter advances even without a callback, so IDs stay unique across both request
            // kinds. For example, Request followed by OpenShareDialog on a fresh instance use IDs
            // 1 and 2.
            mCallbackCounter++;
            if (callback != null) { 
                mCallbacks.Add(mCallbackCounter, callback);
            }
            // A request made without a callback still gets its reply routed through PickCallback,
            // which then logs "request not found".
            mPlatform.Request(method, parameters, mCallbackCounter);
        }
 
        public void OpenShareDialog(IDictionary<string, string> parameters, Action<VKShareDialogResult> callback = null)
        {
            mCallbackCounter++;
            if (callback != null) { 
                mCallbacks.Add(mCallbackCounter, callback);
            }
            mPlatform.OpenShareDialog(parameters, mCallbackCounter);
        }

        /// <summary>
        /// Replies for cleared IDs are later dropped with a warning. The counter is not reset, so
        /// new requests do not reuse cleared IDs.
        /// </summary>
        public void ClearAllCallbacks()
        {
            mCallbacks.Clear();
        }

        #region events_from_platform
        private void HandleOnInitComplete(bool success, VKAccessToken token)
        {
            // A failed init sets the flag back to false, and the token is replaced even when it is
            // null.
            mInitialized = success;
            SetNewToken(token);
            if (OnInitComplete != null) {

                OnInitComplete(success, token);
            }
        }

        private void HandleOnAuthComplete(bool success, VKAccessToken token)
        {
            // Auth replaces the token whatever the success value, so a failed auth with no token
            // leaves isLoggedIn false.
            SetNewToken(token);
            if (OnAuthComplete != null) {
                OnAuthComplete(success, token);
            }
        }

        private void HandleOnTokenHasExpired(VKAccessToken token)
        {
            // The cache is cleared, yet subscribers still receive the expired token.
            SetNewToken(null);
            if (OnTokenHasExpired != null) {
                OnTokenHasExpired(token);
            }
        }

        private void HandleOnReceivedNewToken(VKAccessToken token)
        {
            SetNewToken(token);
            if (OnReceivedNewToken != null) {
                OnReceivedNewToken(token);
            }
        }

        private void HandleOnApiResponse(int requestID, VKResponse response)
        {
            // Response and error replies look up the same stored delegate. Whichever arrives first
            // removes it, so a callback runs at most once.
            var callback = PickCallback<Action<VKResponse, VKError>>(requestID);
            if (callback != null) {
                callback(response, null);
            }
        }

        private void HandleOnApiError(int requestID, VKError error)
        {
            var callback = PickCallback<Action<VKResponse, VKError>>(requestID);
            if (callback != null) {
                callback(null, error);
            }
        }

        private void HandleOnShareDialogResult(int requestID, VKShareDialogResult result)
        {
            var callback = PickCallback<Action<VKShareDialogResult>>(requestID);
            if (callback != null) {
                callback(result);
            }
        }
        #endregion events_from_platform

        #region private_methods
        private void SetNewToken(VKAccessToken token)
        {
            mAccessToken = token;
        }

        /// <summary>
        /// Removes the entry for requestID whenever one exists, even when the stored delegate is of
        /// another type. In that case it logs a warning and returns null, so the caller skips the
        /// invocation. Unknown IDs also log a warning and return null.
        /// </summary>
        private TCallback PickCallback<TCallback>(int requestID) where TCallback : class
        {
            TCallback callback = null;
            object callbackObj;
            if (mCallbacks.TryGetValue(requestID, out callbackObj)) {
                callback = callbackObj as TCallback;
                if (callback == null) {
                    Debug.LogWarning("[VKSdk] wrong type of callback: " + requestID);
                }
                mCallbacks.Remove(requestID);
            }
            else {
                Debug.LogWarning("[VKSdk] request not found: " + requestID);
            }

            return callback;
        }
        #endregion private_methods

        #region deprecated_methods

        /// <returns>True, if app was installed from ExternalCatalogPackage.</returns>
        public bool instaledFromCatalog { get {
            // Delegates to the communicator, whose base VKCommunicator returns false unless a
            // subclass overrides it.
            return mPlatform.InstaledFromCatalog;
        } }

        #endregion deprecated_methods
    }
}
