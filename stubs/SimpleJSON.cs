// Stand-in for the SimpleJSON library, which the VK plugin ships under its own namespace and the
// localization scripts use too: a tree of nodes with string values. Parsing is handed to
// System.Text.Json; only the members the scripts call are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityVKPluginNS.SimpleJSON
{
    public static class JSON
    {
        /// <summary>
        /// The tree of a JSON text, or null for text that isn't JSON.
        /// </summary>
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(text))
                {
                    return fromElement(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static JSONNode fromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass obj = new JSONClass();
                    foreach (JsonProperty property in element.EnumerateObject())
                        obj.Add(property.Name, fromElement(property.Value));
                    return obj;
                case JsonValueKind.Array:
                    JSONArray array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray())
                        array.Add(fromElement(item));
                    return array;
                case JsonValueKind.String:
                    return new JSONData(element.GetString());
                default:
                    // Numbers, true, false and null keep their raw text and are written unquoted
                    // in this stub, whereas SimpleJSON's JSONData writes every value in quotes.
                    return new JSONData(element.GetRawText(), false);
            }
        }

        private static readonly JsonSerializerOptions sQuoteOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        internal static string quote(string value)
        {
            return JsonSerializer.Serialize(value, sQuoteOptions);
        }
    }

    public class JSONNode
    {
        public virtual JSONNode this[int index] { get { return null; } }
        public virtual JSONNode this[string key] { get { return new JSONLazyCreator(); } }
        public virtual string Value { get { return string.Empty; } }
        public virtual int Count { get { return 0; } }

        public int AsInt
        {
            get
            {
                int value;
                return int.TryParse(Value, out value) ? value : 0;
            }
        }

        public JSONClass AsObject { get { return this as JSONClass; } }
        public JSONArray AsArray { get { return this as JSONArray; } }

        public virtual void Add(string key, JSONNode item) { }
        public void Add(JSONNode item) { Add(null, item); }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            write(sb, null);
            return sb.ToString();
        }

        /// <summary>
        /// Appends the node as JSON indented by four spaces a level, the first level at indent.
        /// </summary>
        public void ToFormattedString(StringBuilder sb, string indent)
        {
            write(sb, indent);
        }

        /// <summary>
        /// Compact when indent is null.
        /// </summary>
        internal virtual void write(StringBuilder sb, string indent) { sb.Append("null"); }

        internal static void writeItems<T>(StringBuilder sb, string indent, char open, char close, IEnumerable<T> items, Action<T, string> writeItem)
        {
            string inner = indent == null ? null : indent + "    ";
            sb.Append(open);
            bool first = true;
            foreach (T item in items)
            {
                if (!first)
                    sb.Append(',');
                first = false;
                if (inner != null)
                    sb.Append('\n').Append(inner);
                writeItem(item, inner);
            }
            if (indent != null && !first)
                sb.Append('\n').Append(indent);
            sb.Append(close);
        }

        public static implicit operator JSONNode(string value) { return new JSONData(value); }
        /// <summary>
        /// A missing key's JSONLazyCreator converts to an empty string in this stub, whereas
        /// SimpleJSON tests with its own == and so gives null.
        /// </summary>
        public static implicit operator string(JSONNode node) { return ReferenceEquals(node, null) ? null : node.Value; }

        // A missing key's JSONLazyCreator compares equal to null.
        public static bool operator ==(JSONNode node, object other)
        {
            if (other == null && node is JSONLazyCreator)
                return true;
            return ReferenceEquals(node, other);
        }

        public static bool operator !=(JSONNode node, object other) { return !(node == other); }

        public override bool Equals(object other) { return this == other; }
        public override int GetHashCode() { return base.GetHashCode(); }
    }

    public class JSONData : JSONNode
    {
        private readonly string m_Value;
        private readonly bool m_Quoted;

        public JSONData(string value) : this(value, true) { }

        internal JSONData(string value, bool quoted)
        {
            m_Value = value;
            m_Quoted = quoted;
        }

        public override string Value { get { return m_Value; } }

        internal override void write(StringBuilder sb, string indent)
        {
            sb.Append(m_Quoted ? JSON.quote(m_Value) : m_Value);
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            // An index out of range gives null in this stub, unlike SimpleJSON, which gives a
            // JSONLazyCreator.
            get { return index >= 0 && index < m_List.Count ? m_List[index] : null; }
        }

        public override int Count { get { return m_List.Count; } }

        public override void Add(string key, JSONNode item) { m_List.Add(item); }

        internal override void write(StringBuilder sb, string indent)
        {
            writeItems(sb, indent, '[', ']', m_List, delegate(JSONNode item, string inner) { item.write(sb, inner); });
        }
    }

    public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        private readonly List<KeyValuePair<string, JSONNode>> m_Items = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNode this[string key]
        {
            get
            {
                int index = indexOf(key);
                return index >= 0 ? m_Items[index].Value : new JSONLazyCreator();
            }
        }

        public override int Count { get { return m_Items.Count; } }

        /// <summary>
        /// A key that is there already gets the new item.
        /// </summary>
        public override void Add(string key, JSONNode item)
        {
            // A null key, which Add(item) passes, replaces the one unnamed entry in this stub,
            // whereas SimpleJSON adds each unnamed item under a new key of its own.
            int index = indexOf(key);
            if (index >= 0)
                m_Items[index] = new KeyValuePair<string, JSONNode>(key, item);
            else
                m_Items.Add(new KeyValuePair<string, JSONNode>(key, item));
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() { return m_Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        internal override void write(StringBuilder sb, string indent)
        {
            writeItems(sb, indent, '{', '}', m_Items, delegate(KeyValuePair<string, JSONNode> item, string inner)
            {
                sb.Append(JSON.quote(item.Key)).Append(inner == null ? ":" : ": ");
                item.Value.write(sb, inner);
            });
        }

        private int indexOf(string key)
        {
            for (int i = 0; i < m_Items.Count; ++i)
            {
                if (m_Items[i].Key == key)
                    return i;
            }
            return -1;
        }
    }

    /// <summary>
    /// What a missing key gives: an empty value that compares equal to null.
    /// </summary>
    public class JSONLazyCreator : JSONNode
    {
    }
}
