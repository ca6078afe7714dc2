/*
 * Builds a GET URL for a named API method from a template and fetches it in a coroutine run on the
 * SDK's MonoBehaviour. The outcome is reported through two events keyed by the caller's requestID.
 * A JSON body with a response member raises OnApiResponse. A transport error, an error member or
 * any other body becomes a VKError carrying only a message and raises OnApiError.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace UnityVKPluginNS {
    public class VKMockRequests {
        /// <summary>
        /// The placeholders are replaced in Request. PARAMETERS sits right before access_token,
        /// which is why each parameter pair is written with a trailing '&amp;'.
        /// </summary>
        private const string REQUEST_URL = "https://api.vk.com/method/[METHOD_NAME]?[PARAMETERS]access_token=[ACCESS_TOKEN]&v=5.40";

        public VKMockRequests() {
        }

        public event Action<int,VKResponse> OnApiResponse;
        public event Action<int,VKError>    OnApiError;
        
        /// <summary>
        /// Gets API url and sends request.
        /// </summary>
        public void Request(string token, string method, IDictionary<string, string> parameters, int requestID) {
            // For example, method users.get with {fields: sex} gives
            // ".../method/users.get?fields=sex&access_token=TOKEN&v=...". With null parameters the
            // query starts at access_token.
            StringBuilder strBuilder = new StringBuilder(REQUEST_URL);
            
            strBuilder.Replace("[METHOD_NAME]", method);
            strBuilder.Replace("[ACCESS_TOKEN]", token);
            
            StringBuilder paramBuilder = new StringBuilder();
            if(parameters != null) {
                foreach(var kvp in parameters) {
                    // Keys and values are URL-escaped, so '&', '=' or spaces in a value stay
                    // part of that value.
                    paramBuilder.Append(Uri.EscapeDataString(kvp.Key));
                    paramBuilder.Append('=');
                    paramBuilder.Append(Uri.EscapeDataString(kvp.Value));
                    paramBuilder.Append('&');
                }
            }
            strBuilder.Replace("[PARAMETERS]", paramBuilder.ToString());
            
            // This class is not a MonoBehaviour, so the SDK's MonoBehaviour runs the coroutine.
            VKSdk.instance.monoBehaviour.StartCoroutine(Send(strBuilder.ToString(), requestID));
        }

        /// <summary>
        /// Internally executes WWW request.
        /// </summary>
        private IEnumerator Send(string url, int requestID) {
            UnityEngine.WWW www = new UnityEngine.WWW(url);
            yield return www;

            try {
                if(!String.IsNullOrEmpty(www.error)) {
                    // Throwing sends transport errors down the same catch path as bad bodies.
                    throw new Exception(www.error);
                }

                var json = SimpleJSON.JSON.Parse(www.text);
                var jsonResponse = VKJson.GetValueOrNull(json, "response");
                if(jsonResponse != null) {
                    VKResponse response = new VKResponse(null, jsonResponse);
                    OnApiResponse.Invoke(requestID, response);
                } else {
                    var jsonError = VKJson.GetValueOrNull(json, "error");
                    if(jsonError != null) {
                        throw new Exception(jsonError.ToString());
                    }
                    throw new Exception("invalid response: " + www.text);
                }
            } catch(Exception ex) {
                // Every failure is reported with code 0 and only the message text.
                VKError error = new VKError(0, null, null, ex.Message);
                // An exception thrown by an OnApiResponse handler is caught as well, and is
                // reported here as an error for the same requestID.
                OnApiError.Invoke(requestID, error);
            }
            finally {
                // The WWW object is disposed on both the success and failure paths.
                www.Dispose();
            }
        }
    }
}
