/*
 * Uploads one picture as a wall photo in three steps and reports the outcome through a static
 * event. StartLoading asks the API for an upload URL, and a Unity coroutine then posts the bytes
 * there as a multipart form. The server, hash and photo values from the upload reply are sent to
 * photos.saveWallPhoto, whose reply yields the photo id and owner id. mState advances before each
 * step and every callback checks it, so a step that arrives out of order is logged and ignored.
 * Any failure ends in CompletedWithError; after success, attachmentStr gives the attachment
 * string.
 */
using System;
using System.Collections;
using UnityVKPluginNS.SimpleJSON;
using UnityEngine;
using JSONNode = UnityVKPluginNS.SimpleJSON.JSONNode;

namespace UnityVKPluginNS
{
    // really basic implemetation: no actual crop, no thumb-nail save
    public class VKWallPhotoSaver
    {
        /// <summary>
        /// Success moves through the middle states in declared order, while a failure jumps from
        /// any of them to CompletedWithError.
        /// </summary>
        private enum EState
        {
            Idle = 0,
            GetWallUploadServer,
            UploadPhoto,
            SavePhoto,
            Completed,
            CompletedWithError
        }

        private const string KEY_UPLOAD_URL = "upload_url"; // server response json key for upload url
        private const string KEY_PHOTO = "photo";
        private const string KEY_SERVER = "server";
        private const string KEY_HASH = "hash";
        private const string KEY_ID = "id";                 // json key for saved photo id
        private const string KEY_OWNER_ID = "owner_id";     // json key for saved photo owner id
        /// <summary>
        /// Owner id comes first, then photo id: owner 12 and id 34 give photo12_34.
        /// </summary>
        private const string ATTACHMENTS_STR = "photo{0}_{1}";

        private EState mState;
        private byte [] mPictureData;
        /// <summary>
        /// Set only when the API itself reports an error. Network and parsing failures also end in
        /// CompletedWithError but leave this null.
        /// </summary>
        private VKError mError;

        // loaded urls and vars
        private string mUploadUrl;
        private string mSaveKeyPhoto;
        private string mSaveKeyServer;
        private string mSaveKeyHash;

        // result
        private string mPhotoID;
        private string mOwnerID;

        public VKWallPhotoSaver(byte [] picture)
        {
            mPictureData = picture;
        }

        /// <summary>
        /// Static, so it fires for every saver instance. Handlers receive the finished instance and
        /// should check isCompletedSuccessful.
        /// </summary>
        public static event Action<VKWallPhotoSaver> OnComplete;

        public bool isCompletedSuccessful { get { return mState == EState.Completed; } }
        public VKError error { get { return mError; } }
        public string attachmentStr { get { return string.Format(ATTACHMENTS_STR, mOwnerID, mPhotoID); } }

        /// <summary>
        /// Only the first call on an instance starts anything. Later calls are logged and ignored
        /// because the state has already left Idle.
        /// </summary>
        public void StartLoading()
        {
            if (mState != EState.Idle)
            {
                Debug.LogError("[VKWallPhotoSaver] StartLoading() can be called only once!");
                return;
            }

            mState = EState.GetWallUploadServer;
            VKSdk.instance.Request("photos.getWallUploadServer", null, OnGetWallUploadServer);
        }

        private void OnGetWallUploadServer(VKResponse response, VKError error)
        {
            DebugLog("OnGetWallUploadServer()");
            if (mState != EState.GetWallUploadServer)
            {
                Debug.LogError("[VKWallPhotoSaver] unexcpected OnGetWallUploadServer() callback");
                return;
            }

            // Any exception thrown here, including those from the checks below, is logged and ends
            // the run with an error.
            try
            {
                CheckApiCallbackOrThrowException(response, error);
                mUploadUrl = response.json[KEY_UPLOAD_URL].Value;
                if (string.IsNullOrEmpty(mUploadUrl)) throw new Exception("[VKWallPhotoSaver] OnGetWallUploadServer() null upload url");

                UploadPhoto();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                ToCompleteState(true);
            }
        }

        private void UploadPhoto()
        {
            DebugLog("UploadPhoto()");
            if (mState != EState.GetWallUploadServer)
            {
                Debug.LogError("[VKWallPhotoSaver] unexcpected UploadPhoto() call");
                return;
            }
            mState = EState.UploadPhoto;
            DebugLog("UploadPhoto2()");
            // The upload has to run as a coroutine, and this class is not a MonoBehaviour, so it
            // borrows the SDK's behaviour to run it.
            VKSdk.instance.monoBehaviour.StartCoroutine(StartUploading()); // start loading with unity
        }

        private IEnumerator StartUploading()
        {
            DebugLog("StartUploading()");
            var form = new WWWForm();
            form.AddBinaryData(KEY_PHOTO, mPictureData);
            var www = new WWW(mUploadUrl, form);
            // Resumes once the request finishes, with either an error string or the response text.
            yield return www;
            DebugLog("StartUploading2()");
            if (string.IsNullOrEmpty(www.error))
            {
                try
                {
                    var json = UnityVKPluginNS.SimpleJSON.JSON.Parse(www.text);
                    mSaveKeyServer = GetStrValueOrThrowException(json, KEY_SERVER);
                    mSaveKeyHash = GetStrValueOrThrowException(json, KEY_HASH);
                    // All three values must be non-empty. The first missing one throws, and the
                    // run ends with an error.
                    mSaveKeyPhoto = GetStrValueOrThrowException(json, KEY_PHOTO);
                    SavePhotoPost();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    ToCompleteState(true);
                }
            }
            else
            {
                Debug.LogError("[VKWallPhotoSaver] StartUploading() www error: " + www.error);
                ToCompleteState(true);
            }
            www.Dispose();
        }

        private void SavePhotoPost()
        {
            DebugLog("SavePhotoPost()");
            if (mState != EState.UploadPhoto)
            {
                Debug.LogError("[VKWallPhotoSaver] unexcpected SavePhotoPost() call");
                return;
            }
            mState = EState.SavePhoto;

            var requestParams = new System.Collections.Generic.Dictionary<string, string>();
            requestParams.Add(KEY_PHOTO, mSaveKeyPhoto);
            requestParams.Add(KEY_SERVER, mSaveKeyServer);
            requestParams.Add(KEY_HASH, mSaveKeyHash);
            VKSdk.instance.Request("photos.saveWallPhoto", requestParams, OnSavePhotoComplete);
        }

        private void OnSavePhotoComplete(VKResponse response, VKError error)
        {
            DebugLog("OnSavePhotoComplete()");
            if (mState != EState.SavePhoto)
            {
                Debug.LogError("[VKWallPhotoSaver] unexcpected OnSavePhotoComplete() callback");
                return;
            }
            try
            {
                CheckApiCallbackOrThrowException(response, error);
                // The save reply's payload is indexed as an array, and only its first element is
                // read for id and owner_id.
                var responseJson = response.json[0];
                mPhotoID = GetStrValueOrThrowException(responseJson, KEY_ID);
                mOwnerID = GetStrValueOrThrowException(responseJson, KEY_OWNER_ID);
                ToCompleteState(false);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                ToCompleteState(true);
            }
        }

        private void ToCompleteState(bool error)
        {
            // The final state is set before the event is raised, so handlers already see
            // isCompletedSuccessful updated.
            mState = error ? EState.CompletedWithError : EState.Completed;
            if (OnComplete != null)
            {
                OnComplete(this);
            }
        }

        /// <summary>
        /// Throws on the first problem found: an API error (also kept in mError), a null response,
        /// or a response with no json payload.
        /// </summary>
        private void CheckApiCallbackOrThrowException(VKResponse response, VKError error)
        {
            // check api call error
            if (error != null)
            {
                mError = error;
                throw new Exception("[VKWallPhotoSaver] api error: " + error.ToString());
            }
            else if (response == null)
            {
                throw new Exception("[VKWallPhotoSaver] null response");
            }
            else if (response.json == null)
            {
                throw new Exception("[VKWallPhotoSaver] null json");
            }
        }

        private static string GetStrValueOrThrowException(JSONNode json, string key)
        {
            // Missing keys and empty strings are both rejected, so the returned value is never
            // empty.
            var value = json[key].Value;
            if (string.IsNullOrEmpty(value))
            {
                throw new Exception("[VKWallPhotoSaver] key not found in json: " + key);
            }
            return value;
        }

        private static void DebugLog(string message)
        {
            Debug.Log(string.Format("[VKwallPhotoSaver] {0}", message));
        }
    }
}
