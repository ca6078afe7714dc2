/*
 * Holds an error reported back for an API call: a numeric code, the raw JSON payload, the failed
 * request when one is known, and a message. ParseError builds it from a JSON object and reuses
 * VKRequest.ParseRequest for the nested request. ToString writes a multi-line dump that nests the
 * request's own dump.
 */
using System.Text;
using UnityVKPluginNS.SimpleJSON;
using JSONClass = UnityVKPluginNS.SimpleJSON.JSONClass;
using JSONNode = UnityVKPluginNS.SimpleJSON.JSONNode;

namespace UnityVKPluginNS
{
    public class VKError
    {
        public readonly int errorCode;
        public readonly JSONNode json;
        public readonly VKRequest request;
        public readonly string message;

        public VKError(int errorCode, JSONNode json, VKRequest request, string message)
        {
            this.errorCode = errorCode;
            this.json = json;
            this.request = request;
            this.message = message;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            ToString(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Appends instead of returning, so VKShareDialogResult and VKUtils can nest this dump
        /// inside a larger one. A null json or request prints the word null rather than throwing.
        /// </summary>
        public void ToString(StringBuilder sb)
        {
            sb.AppendLine("[VKError]");
            sb.Append("errorCode = ");
            sb.AppendLine(errorCode.ToString());
            sb.AppendLine("json = ");
            if (json != null)
            {
                json.ToFormattedString(sb, string.Empty);
                sb.AppendLine();
            }
            else
            {
                sb.AppendLine("null");
            }
            sb.AppendLine("request");
            if (request != null)
            {
                request.ToString(sb);
            }
            else
            {
                sb.AppendLine("null");
            }
            sb.AppendLine("message:");
            sb.AppendLine(message);
        }

        public static VKError ParseError(JSONClass json)
        {
            VKRequest request = null;
            // AsObject gives null when there is no request object under the key, and request then
            // stays null.
            var jRequest = json[VKJson.KEY_REQUEST].AsObject;
            if (jRequest != null)
            {
                request = VKRequest.ParseRequest(jRequest);
            }
            return new VKError(json[VKJson.KEY_CODE].AsInt, json.GetValueOrNull(VKJson.KEY_JSON), request, json[VKJson.KEY_MESSAGE]);
        }
    }
}
