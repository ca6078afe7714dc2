/*
 * Carries a successful API call's result: the payload under the json key and, when present, the
 * request it answers. ParseResponse mirrors VKError.ParseError, so each keeps a null request or
 * payload when the key is absent. ToString prints the payload before the request.
 */
using System.Text;
using UnityVKPluginNS.SimpleJSON;
using JSONClass = UnityVKPluginNS.SimpleJSON.JSONClass;
using JSONNode = UnityVKPluginNS.SimpleJSON.JSONNode;

namespace UnityVKPluginNS
{
    public class VKResponse
    {
        public readonly VKRequest request;
        public readonly JSONNode json;

        public VKResponse(VKRequest request, JSONNode json)
        {
            this.request = request;
            this.json = json;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            ToString(sb);
            return sb.ToString();
        }

        public void ToString(StringBuilder sb)
        {
            sb.AppendLine("[VKResponse]");
            sb.AppendLine("json = ");
            if (this.json == null)
            {
                sb.AppendLine("null");
            }
            else
            {
                this.json.ToFormattedString(sb, string.Empty);
                sb.AppendLine();
            }
            sb.AppendLine("request");
            if (request == null)
            {
                sb.AppendLine("null");
            }
            else
            {
                request.ToString(sb);
            }
        }

        public static VKResponse ParseResponse(JSONClass json)
        {
            VKRequest request = null;
            var jsonRequest = json[VKJson.KEY_REQUEST].AsObject;
            if (jsonRequest != null)
            {
                request = VKRequest.ParseRequest(jsonRequest);
            }

            // GetValueOrNull leaves json null when the key is missing. VKWallPhotoSaver checks for
            // that before indexing into the payload.
            return new VKResponse(request, json.GetValueOrNull(VKJson.KEY_JSON));
        }
    }
}
