/*
 * Maps permission names to the bit flags of a permissions integer and back. The name constants are
 * the strings callers pass around. A lazily built dictionary pairs most of them with one
 * power-of-two bit, and the two conversion methods walk that dictionary in opposite directions.
 */
using System.Collections.Generic;

namespace UnityVKPluginNS
{
    /// <summary>
    /// Doc: https://vk.com/dev/permissions
    /// </summary>
    public static class VKPermissions
    {
        public const string VK_PER_NOTIFY = "notify";
        public const string VK_PER_FRIENDS = "friends";
        public const string VK_PER_PHOTOS = "photos";
        public const string VK_PER_AUDIO = "audio";
        public const string VK_PER_VIDEO = "video";
        public const string VK_PER_DOCS = "docs";
        public const string VK_PER_NOTES = "notes";
        public const string VK_PER_PAGES = "pages";
        public const string VK_PER_STATUS = "status";
        public const string VK_PER_WALL = "wall";
        public const string VK_PER_GROUPS = "groups";
        public const string VK_PER_MESSAGES = "messages";
        public const string VK_PER_NOTIFICATIONS = "notifications";
        public const string VK_PER_STATS = "stats";
        public const string VK_PER_ADS = "ads";
        public const string VK_PER_OFFLINE = "offline";
        public const string VK_PER_NOHTTPS = "nohttps";
        public const string VK_PER_EMAIL = "email";

        /// <summary>
        /// Built on first access through linkValues and reused after that. VK_PER_NOHTTPS has no
        /// entry, so it cannot be converted in either direction.
        /// </summary>
        private static Dictionary<string, int> sLinkValues = null;
        private static Dictionary<string, int> linkValues
        {
            get
            {
                if (sLinkValues == null)
                {
                    sLinkValues = new Dictionary<string, int>();
                    sLinkValues.Add(VK_PER_NOTIFY, 1);
                    sLinkValues.Add(VK_PER_FRIENDS, 2);
                    sLinkValues.Add(VK_PER_PHOTOS, 4);
                    sLinkValues.Add(VK_PER_AUDIO, 8);
                    sLinkValues.Add(VK_PER_VIDEO, 16);
                    sLinkValues.Add(VK_PER_PAGES, 128);
                    sLinkValues.Add(VK_PER_STATUS, 1024);
                    sLinkValues.Add(VK_PER_NOTES, 2048);
                    sLinkValues.Add(VK_PER_MESSAGES, 4096);
                    sLinkValues.Add(VK_PER_WALL, 8192);
                    sLinkValues.Add(VK_PER_ADS, 32768);
                    sLinkValues.Add(VK_PER_OFFLINE, 65536);
                    sLinkValues.Add(VK_PER_DOCS, 131072);
                    sLinkValues.Add(VK_PER_GROUPS, 262144);
                    sLinkValues.Add(VK_PER_NOTIFICATIONS, 524288);
                    sLinkValues.Add(VK_PER_STATS, 1048576);
                    sLinkValues.Add(VK_PER_EMAIL, 4194304);
                }
                return sLinkValues;
            }
        }

        public static string[] ParseVkPermissionsFromInteger(int permissionsValue)
        {
            var list = new List<string>();
            foreach (var pair in linkValues)
            {
                // A name is included when its bit is set in the value. For example, 6 = 2 | 4
                // yields friends and photos; bits that have no entry are ignored.
                if ((pair.Value & permissionsValue) > 0)
                {
                    list.Add(pair.Key);
                }
            }
            return list.ToArray();
        }

        public static int PermissionsToInteger(string[] scope)
        {
            var sum = 0;
            // Every bit is distinct, so for distinct names the sum equals the OR: friends and
            // photos give 6. A repeated name is added each time it appears, so friends twice gives
            // 4. An unknown name or a null scope throws.
            foreach (var item in scope)
            {
                sum += linkValues[item];
            }
            return sum;
        }
    }
}
