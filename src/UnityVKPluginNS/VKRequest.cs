/*
 * Describes an API call as a method name plus optional string parameters. ParseRequest rebuilds
 * one from the object shape that VKJson.CreateRequestJson writes. ToString dumps it for logs,
 * including when it is nested inside VKError and VKResponse dumps.
 */
using System.Collections.Generic;
using System.Text;
using JSONClass = UnityVKPluginNS.SimpleJSON.JSONClass;

namespace UnityVKPluginNS
{
    public class VKRequest
    {
        public readonly string method;
        public readonly IDictionary<string, string> parameters;

        public VKRequest(string method, IDictionary<string, string> parameters)
        {
            this.method = method;
            this.parameters = parameters;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            ToString(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Each parameter goes on its own indented line as key: value. A trailing blank line
        /// separates this block from whatever the enclosing dump appends next.
        /// </summary>
        public void ToString(StringBuilder sb)
        {
            sb.AppendLine("[VKRequest]");
            sb.Append("method = ");
            sb.AppendLine(method);
            sb.Append("parameters = ");
            if (parameters == null)
            {
                sb.AppendLine("null");
            }
            else
            {
                sb.AppendLine();
                foreach (var pair in parameters)
                {
                    sb.Append("    ");
                    sb.Append(pair.Key);
                    sb.Append(": ");
                    sb.AppendLine(pair.Value);
                }
            }
            sb.AppendLine();
        }

        public static VKRequest ParseRequest(JSONClass json)
        {
            var method = json[VKJson.KEY_METHOD].Value;
            // A missing params object gives a null dictionary rather than an empty one. Each value
            // is stored as its string form.
            var params_ = json[VKJson.KEY_PARAMS].AsObject;
            Dictionary<string, string> jsonParams = null;
            if (params_ != null)
            {
                jsonParams = new Dictionary<string, string>();
                foreach (var node in params_)
                {
                    jsonParams.Add(node.Key, node.Value.Value);
                }
            }
            return new VKRequest(method, jsonParams);
        }
    }
}
