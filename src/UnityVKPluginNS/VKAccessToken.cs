using System.Text;
using UnityVKPluginNS.SimpleJSON;
using JSONNode = UnityVKPluginNS.SimpleJSON.JSONNode;

namespace UnityVKPluginNS
{
    /// <summary>
    /// Access token handed over by the native side: the token itself, the user it belongs to and
    /// the user's email.
    /// </summary>
    public class VKAccessToken
    {
        public readonly string accessToken;
        public readonly string userId;
        public readonly string email;

        public VKAccessToken(string accessToken, string userId, string email)
        {
            this.accessToken = accessToken;
            this.userId = userId;
            this.email = email;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            ToString(sb);
            return sb.ToString();
        }

        public void ToString(StringBuilder sb)
        {
            sb.AppendLine("[VKAccessToken]");
            sb.Append("accessToken = ");
            sb.AppendLine(accessToken);
            sb.Append("userId = ");
            sb.AppendLine(userId);
            sb.Append("email = ");
            sb.AppendLine(email);
        }

        /// <summary>
        /// Expects the keys "accessToken", "userID" and "email"; a missing one reads as empty.
        /// </summary>
        public static VKAccessToken ParseAccessTokenData(JSONNode json)
        {
            return new VKAccessToken(json[VKJson.KEY_ACCESS_TOKEN].Value, json[VKJson.KEY_USER_ID].Value, json[VKJson.KEY_EMAIL].Value);
        }
    }
}
