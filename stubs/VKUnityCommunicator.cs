// Stand-in for the VK plugin's Android side: the Java class that VKAndroidCommunicator calls
// through AndroidJavaClass, written as a C# class of the same full name, together with the VK SDK
// behind it and VK's servers. It has one user and a small state of its own, answers each
// UnityCall_… through UnitySendMessage (a message to "VKCommunicator" on the next frame), and
// answers WWW requests to the API, upload and photo urls in process, so nothing leaves this machine.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using UnityEngine;
using UnityVKPluginNS.SimpleJSON;

namespace com.gallator.vk.unity
{
    public static class VKUnityCommunicator
    {
        private const string RECEIVER = "VKCommunicator";
        private const float TOKEN_LIFETIME = 24f * 60f * 60f;
        private const string USER_ID = "1001";
        private const string API_URL = "https://api.vk.com/method/";
        private const string UPLOAD_URL = "https://pu.vk.com/upload.php";
        private const string PHOTO_URL = "https://pp.userapi.com/photo_200.png";

        // The user's photo: a blank 1x1 PNG.
        private static readonly byte[] PHOTO = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");

        private static string sToken;
        private static float sTokenTime;
        private static int sCounter;
        private static readonly HashSet<string> sGroups = new HashSet<string>();
        private static readonly HashSet<string> sUploads = new HashSet<string>();

        [ModuleInitializer]
        internal static void registerServer()
        {
            WWW.servers.Add(answerWeb);
        }

        public static void UnityCall_Init(string json)
        {
            JSONClass reply = new JSONClass();
            reply.Add("status", "success");
            if (hasToken())
                reply.Add("token", tokenJson());
            send("Native_OnInitComplete", reply);
        }

        public static void UnityCall_Authorize(string json)
        {
            sToken = Guid.NewGuid().ToString("N");
            sTokenTime = Time.time;
            JSONClass reply = new JSONClass();
            reply.Add("status", "success");
            reply.Add("token", tokenJson());
            send("Native_OnAuthComplete", reply);
            send("Native_OnReceivedNewToken", tokenJson());
        }

        public static void UnityCall_ForceLogout()
        {
            sToken = null;
        }

        public static void UnityCall_CallAPI(string json)
        {
            JSONNode call = JSON.Parse(json);
            JSONClass request = new JSONClass();
            request.Add("method", call["method"].Value);
            JSONNode parameters = call["params"];
            if (parameters.AsObject != null)
                request.Add("params", parameters);
            JSONClass reply = new JSONClass();
            reply.Add("request_id", call["request_id"].Value);
            reply.Add("request", request);

            int code = 5;
            string message = "User authorization failed: no access_token passed.";
            JSONNode result = hasToken() ? answer(call["method"].Value, parameters, out code, out message) : null;
            if (result != null)
            {
                reply.Add("json", result);
                send("Native_OnRequestCallback", reply);
                return;
            }
            reply.Add("code", number(code));
            reply.Add("message", message);
            send("Native_OnRequestError", reply);
        }

        public static void UnityCall_OpenShareDialog(string json)
        {
            JSONClass reply = new JSONClass();
            reply.Add("request_id", JSON.Parse(json)["request_id"].Value);
            reply.Add("status", "success");
            reply.Add("postID", (++sCounter).ToString());
            send("Native_OnShareDialogResult", reply);
        }

        public static bool IsInstaledFromCatalog()
        {
            return false;
        }

        /// <summary>
        /// A held token that has outlived a day of game time is dropped, and the game hears of it.
        /// </summary>
        private static bool hasToken()
        {
            if (sToken == null)
                return false;
            if (Time.time - sTokenTime < TOKEN_LIFETIME)
                return true;
            send("Native_OnTokenHasExpired", tokenJson());
            sToken = null;
            return false;
        }

        private static JSONClass tokenJson()
        {
            JSONClass token = new JSONClass();
            token.Add("accessToken", sToken);
            token.Add("userID", USER_ID);
            token.Add("email", "player@example.com");
            return token;
        }

        /// <summary>
        /// The API: the result of a method, or null with the error's code and message.
        /// </summary>
        private static JSONNode answer(string method, JSONNode parameters, out int code, out string message)
        {
            code = 0;
            message = null;
            switch (method)
            {
                // Methods answer with fixed data and read only the parameters named below. On VK,
                // users.get returns the users named in user_ids; here it always returns the one
                // user.
                case "users.get":
                    return JSON.Parse("[{\"id\":" + USER_ID + ",\"first_name\":\"Test\",\"last_name\":\"Player\",\"photo_200\":\"" + PHOTO_URL + "\"}]");
                // VK returns the user's own friends here; this stub gives the same two ids to
                // every caller.
                case "friends.get":
                case "apps.getFriendsList":
                    return JSON.Parse("{\"count\":2,\"items\":[2001,2002]}");
                case "friends.getAppUsers":
                    return JSON.Parse("[2001]");
                case "apps.sendRequest":
                    return number(++sCounter);
                case "apps.deleteAppRequests":
                    return number(1);
                case "groups.join":
                    sGroups.Add(parameters["group_id"].Value);
                    return number(1);
                case "groups.isMember":
                    return number(sGroups.Contains(parameters["group_id"].Value) ? 1 : 0);
                case "wall.post":
                    return JSON.Parse("{\"post_id\":" + (++sCounter) + "}");
                case "photos.getWallUploadServer":
                    return JSON.Parse("{\"upload_url\":\"" + UPLOAD_URL + "?server=" + (++sCounter) + "\",\"album_id\":-14,\"user_id\":" + USER_ID + "}");
                case "photos.saveWallPhoto":
                    if (sUploads.Remove(parameters["server"].Value + "|" + parameters["photo"].Value + "|" + parameters["hash"].Value))
                        return JSON.Parse("[{\"id\":" + (++sCounter) + ",\"owner_id\":" + USER_ID + "}]");
                    code = 100;
                    message = "One of the parameters specified was missing or invalid: photo";
                    return null;
            }
            code = 3;
            message = "Unknown method passed";
            return null;
        }

        private static bool answerWeb(WWW www, WWWForm form)
        {
            string[] parts = www.url.Split(new char[] { '?' }, 2);
            JSONClass query = new JSONClass();
            if (parts.Length > 1)
            {
                foreach (string pair in parts[1].Split('&'))
                {
                    string[] keyValue = pair.Split(new char[] { '=' }, 2);
                    if (keyValue.Length == 2)
                        query.Add(Uri.UnescapeDataString(keyValue[0]), Uri.UnescapeDataString(keyValue[1]));
                }
            }

            JSONClass reply = new JSONClass();
            if (parts[0].StartsWith(API_URL))
            {
                int code = 5;
                string message = "User authorization failed: invalid access_token.";
                JSONNode result = null;
                if (sToken != null && query["access_token"].Value == sToken && Time.time - sTokenTime < TOKEN_LIFETIME)
                    result = answer(parts[0].Substring(API_URL.Length), query, out code, out message);
                if (result != null)
                {
                    reply.Add("response", result);
                }
                else
                {
                    JSONClass error = new JSONClass();
                    error.Add("error_code", number(code));
                    error.Add("error_msg", message);
                    reply.Add("error", error);
                }
            }
            else if (parts[0] == UPLOAD_URL)
            {
                byte[] photo;
                if (form == null || !form.fields.TryGetValue("photo", out photo) || photo.Length == 0)
                {
                    reply.Add("error", "ERR_UPLOAD_FILE_NOT_UPLOADED");
                }
                else
                {
                    string photoKey = Guid.NewGuid().ToString("N");
                    string hash = Convert.ToHexString(MD5.HashData(photo)).ToLowerInvariant();
                    sUploads.Add(query["server"].Value + "|" + photoKey + "|" + hash);
                    reply.Add("server", number(query["server"].AsInt));
                    reply.Add("photo", photoKey);
                    reply.Add("hash", hash);
                }
            }
            else if (parts[0] == PHOTO_URL)
            {
                www.answer(PHOTO);
                return true;
            }
            else
            {
                return false;
            }
            www.answer(reply.ToString());
            return true;
        }

        private static JSONNode number(int value)
        {
            return new JSONData(value.ToString(), false);
        }

        /// <summary>
        /// UnitySendMessage: the message reaches the receiver on the next frame.
        /// </summary>
        private static void send(string methodName, JSONNode json)
        {
            string message = json.ToString();
            Engine.post(delegate
            {
                GameObject receiver = GameObject.Find(RECEIVER);
                if (receiver == null)
                    Debug.LogWarning("SendMessage: object " + RECEIVER + " not found!");
                else
                    receiver.SendMessage(methodName, message);
            });
        }
    }
}
