/*
 * Builds a log message: the prefix on its own line, then the response dump and then the error
 * dump, each skipped when null.
 */
using System.Text;

namespace UnityVKPluginNS
{
    public static class VKUtils
    {
        public static string GenerateResponseMessage(string prefix, VKResponse response, VKError error)
        {
            StringBuilder message = new StringBuilder();
            message.AppendLine(prefix);
            if (response != null)
            {
                response.ToString(message);
            }
            if (error != null)
            {
                error.ToString(message);
            }
            return message.ToString();
        }
    }
}
