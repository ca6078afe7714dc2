/*
 * Holds the key and status strings used in the JSON messages the plugin sends and reads, and
 * builds the outgoing JSON objects. CreateInitJSON extends CreateAuthJson with an app id, and
 * CreateRequestJson extends CreateJson with a method name. So each outgoing object carries either
 * a permissions array or a request id plus optional params. The parsers in VKError, VKResponse and
 * VKShareDialogResult use the GetValueOrNull extension to tell an absent key from a present one.
 */
using System.Collections.Generic;
using UnityVKPluginNS.SimpleJSON;
using JSONArray = UnityVKPluginNS.SimpleJSON.JSONArray;
using JSONClass = UnityVKPluginNS.SimpleJSON.JSONClass;
using JSONNode = UnityVKPluginNS.SimpleJSON.JSONNode;

namespace UnityVKPluginNS
{
    public static class VKJson
    {
        public const string KEY_METHOD = "method";
        public const string KEY_APP_ID = "app_id";
        public const string KEY_PERMS = "perms";
        public const string KEY_TOKEN = "token";
        public const string KEY_ERROR = "error";
        public const string KEY_CODE = "code";
        public const string KEY_JSON = "json";
        public const string KEY_PARAMS = "params";
        public const string KEY_REQUEST = "request";
        public const string KEY_REQUEST_ID = "request_id";
        public const string KEY_EMAIL = "email";
        public const string KEY_ACCESS_TOKEN = "accessToken";
        public const string KEY_USER_ID = "userID";
        public const string KEY_STATUS = "status";
        public const string KEY_MESSAGE = "message";

        public const string STATUS_SUCCESS = "success";
        public const string STATUS_CANCELLED = "cancelled";
        public const string STATUS_ERROR = "error";

        // for Share dialog result
        public const string KEY_SHARE_PHOTO = "photo";
        public const string KEY_SHARE_PHOTO_FILE = "photoFile";
        public const string KEY_SHARE_TEXT = "text";
        public const string KEY_SHARE_LINK = "link";
        public const string KEY_SHARE_LINK_CAPTION = "linkCaption";
        public const string KEY_SHARE_TITLE = "title";

        // response
        public const string KEY_SHARE_POST_ID = "postID";

        /// <summary>
        /// Produces an object with a perms array followed by app_id.
        /// </summary>
        public static JSONClass CreateInitJSON(string appID, string[] permissions)
        {
            var json = CreateAuthJson(permissions);
            json.Add(KEY_APP_ID, appID);
            return json;
        }

        public static JSONClass CreateAuthJson(string [] permissions)
        {
            var json = new JSONClass();
            var jPerms = new JSONArray();
            // A null permissions array still yields an empty perms array, so the perms key is
            // present in every result.
            if (permissions != null)
            {
                foreach (var perm in permissions)
                {
                    jPerms.Add(perm);
                }
            }
            json.Add(KEY_PERMS, jPerms);
            return json;
        }

        public static JSONClass CreateRequestJson(string method, IDictionary<string, string> parameters, int requestID)
        {
            // The request id is written as a string (7 becomes "7"), and the method name is added
            // after params.
            var json = CreateJson(parameters, requestID);
            json.Add(KEY_METHOD, method);
            return json;
        }

        public static JSONClass CreateJson(IDictionary<string, string> parameters, int requestID)
        {
            var json = new JSONClass();
            json.Add(KEY_REQUEST_ID, requestID.ToString());
            // When parameters is null, the params key is left out rather than written as an empty
            // object. VKRequest.ParseRequest then turns that into a null dictionary.
            if (parameters != null)
            {
                var jParams = new JSONClass();
                foreach (var parameter in parameters)
                {
                    jParams.Add(parameter.Key, parameter.Value);
                }
                json.Add(KEY_PARAMS, jParams);
            }
            return json;
        }

        /// <summary>
        /// Extension to get JSONNode value, or null.
        /// There's ON of the ways to check does JSONObject contains non-null key.
        /// </summary>
        public static JSONNode GetValueOrNull(this JSONNode json, string key)
        {
            // For a missing key, SimpleJSON's indexer returns a JSONLazyCreator placeholder
            // instead of null. That placeholder is mapped to null here so callers can use a plain
            // null check.
            var value = json[key];
            if (value is JSONLazyCreator)
            {
                return null;
            }
            return value;
        }
    }
}
