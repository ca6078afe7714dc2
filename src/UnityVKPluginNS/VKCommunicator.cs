/*
 * Bridges the C# API and a native VK SDK: the public methods build JSON through VKJson and pass
 * the string to an abstract CallNative method that a platform subclass implements. The private
 * Native_ handlers receive JSON strings back, parse them into VKResponse, VKError,
 * VKShareDialogResult or VKAccessToken objects, and raise the matching event. Requests and share
 * dialogs carry an integer ID out and back, so a listener such as VKSdk can match each reply to
 * its caller. Awake gives the GameObject a fixed name before subclass setup runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityVKPluginNS.SimpleJSON;
using UnityVKPluginNS.Android;

namespace UnityVKPluginNS {
    public abstract class VKCommunicator : MonoBehaviour, IVKPlatform {
        /// <summary>
        /// Fixed object name assigned in Awake. The Native_ handlers have no caller in this class
        /// and are reached by name, so the object must carry this name.
        /// </summary>
        private const string GAME_OBJECT_NAME = "VKCommunicator";

        public event Action<VKAccessToken> OnTokenHasExpired;
        public event Action<VKAccessToken> OnReceivedNewToken;
        /// <summary>
        /// The int in the request and share events is the requestID passed out by Request or
        /// OpenShareDialog and read back from the reply JSON under VKJson.KEY_REQUEST_ID.
        /// </summary>
        public event Action<int, VKResponse> OnApiResponse;
        public event Action<int, VKError> OnApiError;
        public event Action<int, VKShareDialogResult> OnShareDialogResult;
        /// <summary>
        /// The bool is true only when the reply's status equals VKJson.STATUS_SUCCESS, and the
        /// token may be null even then.
        /// </summary>
        public event Action<bool, VKAccessToken> OnInitComplete;
        public event Action<bool, VKAccessToken> OnAuthComplete;

        protected VKCommunicator()
        {
        }

        #region Native_methods
        protected abstract void CallNativeInit(string jsonStr);
        protected abstract void CallNativeAuthorize(string jsonStr);
        protected abstract void CallNativeCallAPI(string jsonStr);
        protected abstract void CallNativeForceLogout();
        protected abstract void CallNativeOpenShareDialog(string jsonStr);
        #endregion Native_methods

        #region public_methods
        /// <summary>
        /// Awake is not virtual, so subclasses add startup work through InternalAwake, which runs
        /// after the rename.
        /// </summary>
        protected void Awake()
        {
            name = GAME_OBJECT_NAME;
            InternalAwake();
        }

        public void Init(string appID, string[] permissions)
        {
            JSONClass jsonObj = VKJson.CreateInitJSON(appID, permissions);
            CallNativeInit(jsonObj.ToString());
        }

        public void ForceLogout()
        {
            CallNativeForceLogout();
        }

        public void Authorize(string[] permissions)
        {
            JSONClass jsonObj = VKJson.CreateAuthJson(permissions);
            CallNativeAuthorize(jsonObj.ToString());
        }

        /// <summary>
        /// requestID is neither checked nor stored here. It is only serialised into the JSON so
        /// that Native_OnRequestCallback or Native_OnRequestError can report it with the reply.
        /// </summary>
        public void Request(string method, IDictionary<string, string> parameters, int requestID)
        {
            JSONNode obj = VKJson.CreateRequestJson(method, parameters, requestID);
            CallNativeCallAPI(obj.ToString());
        }

        public void OpenShareDialog(IDictionary<string, string> parameters, int requestID)
        {
            JSONNode obj = VKJson.CreateJson(parameters, requestID);
            CallNativeOpenShareDialog(obj.ToString());
        }
        #endregion public_methods

        #region platform_thread
        protected virtual void InternalAwake() {}
        #endregion platform_thread

        #region events_from_native
        private void Native_OnRequestCallback(string jsonStr)
        {
            // Parsing happens only when someone listens, so with no subscriber the native reply is
            // dropped unparsed.
            if (OnApiResponse != null) {
                JSONClass jsonObj = JSON.Parse(jsonStr).AsObject;
                VKResponse response = VKResponse.ParseResponse(jsonObj);
                OnApiResponse(jsonObj[VKJson.KEY_REQUEST_ID].AsInt, response);
            }
        }

        private void Native_OnRequestError(string jsonStr)
        {
            if (OnApiError != null) {
                JSONClass jsonObj = JSON.Parse(jsonStr).AsObject;
                VKError error = VKError.ParseError(jsonObj);
                OnApiError(jsonObj[VKJson.KEY_REQUEST_ID].AsInt, error);
            }
        }

        private void Native_OnTokenHasExpired(string jsonStr)
        {
            CallAccessTokenEvent(jsonStr, OnTokenHasExpired);
        }

        private void Native_OnReceivedNewToken(string jsonStr)
        {
            CallAccessTokenEvent(jsonStr, OnReceivedNewToken);
        }

        private void Native_OnShareDialogResult(string jsonStr)
        {
            if (OnShareDialogResult != null) {
                JSONNode jsonObj = JSON.Parse(jsonStr);
                VKShareDialogResult result = VKShareDialogResult.Parse(jsonObj);
                OnShareDialogResult(jsonObj[VKJson.KEY_REQUEST_ID].AsInt, result);
            }
        }

        private void Native_OnInitComplete(string jsonStr)
        {
            CallInitOrAuthEvent(jsonStr, OnInitComplete);
        }

        private void Native_OnAuthComplete(string jsonStr)
        {
            CallInitOrAuthEvent(jsonStr, OnAuthComplete);
        }

        private void CallInitOrAuthEvent(string jsonStr, Action<bool, VKAccessToken> authEvent)
        {
            if (authEvent != null) {
                JSONNode jsonObj = JSON.Parse(jsonStr);
                // Any status other than the exact success string counts as failure.
                bool success = (jsonObj[VKJson.KEY_STATUS].Value == VKJson.STATUS_SUCCESS);
                VKAccessToken token = null;
                // The token key is optional. When GetValueOrNull returns null, the event still
                // fires, with a null token.
                JSONNode tokenNode = VKJson.GetValueOrNull(jsonObj, VKJson.KEY_TOKEN);
                if (tokenNode != null) {
                    token = VKAccessToken.ParseAccessTokenData(tokenNode);
                }
                authEvent(success, token);
            }
        }

        private void CallAccessTokenEvent(string jsonStr, Action<VKAccessToken> tokenEvent)
        {
            if (tokenEvent != null) {
                JSONNode jsonObj = JSON.Parse(jsonStr);
                // Unlike init and auth replies, token events carry the token fields at the top
                // level of the JSON, not under KEY_TOKEN.
                VKAccessToken token = VKAccessToken.ParseAccessTokenData(jsonObj);
                tokenEvent(token);
            }
        }

        /// <returns>True, if app was installed from ExternalCatalogPackage.</returns>
        public virtual bool InstaledFromCatalog { get { return false; } }
        #endregion  events_from_native
    }
}
