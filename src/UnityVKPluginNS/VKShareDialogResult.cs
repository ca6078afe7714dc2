/*
 * Holds the outcome of a share dialog: the post id, a status string and an optional error. Parse
 * reads these from a JSON node and builds a VKError only when an error key is present. ToString
 * nests that error's dump under its own.
 */
using System.Text;
using UnityVKPluginNS.SimpleJSON;
using JSONClass = UnityVKPluginNS.SimpleJSON.JSONClass;
using JSONNode = UnityVKPluginNS.SimpleJSON.JSONNode;

namespace UnityVKPluginNS
{
    public class VKShareDialogResult
    {
        public readonly string postID;
        public readonly string status;
        public readonly VKError error;

        public VKShareDialogResult(string postID, string status, VKError error)
        {
            this.postID = postID;
            this.status = status;
            this.error = error;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            ToString(sb);
            return sb.ToString();
        }

        public void ToString(StringBuilder sb)
        {
            sb.AppendLine("[VKShareDialogResult]");
            sb.Append("postID = ");
            sb.AppendLine(this.postID);
            sb.Append("status = ");
            sb.AppendLine(this.status);
            sb.AppendLine("error");
            if (error != null)
            {
                error.ToString(sb);
            }
            else
            {
                sb.AppendLine("null");
            }
        }

        public static VKShareDialogResult Parse(JSONNode json)
        {
            VKError error = null;
            // The error is parsed only when its key exists, so a result without one keeps error
            // null. postID and status are converted straight to strings through SimpleJSON's
            // implicit conversion.
            var jsonError = json.GetValueOrNull(VKJson.KEY_ERROR);
            if (jsonError != null)
            {
                error = VKError.ParseError(jsonError.AsObject);
            }
            var postID = json[VKJson.KEY_SHARE_POST_ID];
            var status = json[VKJson.KEY_STATUS];
            return new VKShareDialogResult(postID, status, error);
        }
    }
}
