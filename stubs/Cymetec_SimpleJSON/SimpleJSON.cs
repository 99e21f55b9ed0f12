// Stand-in for the SimpleJSON parser (namespace Cymetec_SimpleJSON), parsing handed on to Newtonsoft.Json; see README.md.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cymetec_SimpleJSON
{
    public static class JSON
    {
        /// <summary>The tree of the JSON text; a malformed text throws (JsonReaderException).</summary>
        public static JSONNode Parse(string aJSON)
        {
            using (var reader = new JsonTextReader(new System.IO.StringReader(aJSON)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                return JSONNode.From(JToken.ReadFrom(reader));
            }
        }
    }

    /// <summary>
    /// A node of the tree. A key or index that is not there reads as a node equal to null whose
    /// value is empty, so chains such as node["a"]["b"].AsInt read 0 instead of throwing.
    /// </summary>
    public class JSONNode
    {
        internal static readonly JSONNode Missing = new JSONNode();

        /// <summary>
        /// On the base node, and so on a JSONData or JSONArray read by key, this stub returns
        /// Missing, whereas SimpleJSON returns null. As a result, a further index or AsInt on that
        /// result gives an empty value or 0 here instead of throwing.
        /// </summary>
        public virtual JSONNode this[string aKey] { get { return Missing; } set { } }

        public virtual JSONNode this[int aIndex] { get { return Missing; } set { } }

        public virtual string Value { get { return string.Empty; } set { } }

        public virtual int Count { get { return 0; } }

        public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

        public int AsInt
        {
            get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; }
        }

        public float AsFloat
        {
            get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; }
        }

        public bool AsBool
        {
            get { bool v; return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value); }
        }

        public JSONArray AsArray { get { return this as JSONArray; } }

        public JSONClass AsObject { get { return this as JSONClass; } }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = ReferenceEquals(a, null) || ReferenceEquals(a, Missing);
            bool bNull = ReferenceEquals(b, null) || ReferenceEquals(b, Missing);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return ToToken().ToString(Formatting.None);
        }

        internal virtual JToken ToToken()
        {
            return JValue.CreateNull();
        }

        internal static JSONNode From(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var obj = new JSONClass();
                    foreach (var property in ((JObject)token).Properties())
                    {
                        obj[property.Name] = From(property.Value);
                    }
                    return obj;
                case JTokenType.Array:
                    var array = new JSONArray();
                    foreach (var item in (JArray)token)
                    {
                        array.Add(From(item));
                    }
                    return array;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return new JSONData(string.Empty);
                case JTokenType.Boolean:
                    return new JSONData((bool)token ? "true" : "false");
                default:
                    var value = ((JValue)token).Value;
                    var formattable = value as System.IFormattable;
                    return new JSONData(formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : System.Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }
    }

    public class JSONData : JSONNode
    {
        private string _data;

        public JSONData(string aData)
        {
            _data = aData;
        }

        public override string Value { get { return _data; } set { _data = value; } }

        internal override JToken ToToken()
        {
            return new JValue(_data);
        }
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        private readonly List<JSONNode> _list = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get { return aIndex < 0 || aIndex >= _list.Count ? Missing : _list[aIndex]; }
            set
            {
                if (aIndex < 0 || aIndex >= _list.Count) _list.Add(value);
                else _list[aIndex] = value;
            }
        }

        public override int Count { get { return _list.Count; } }

        public override IEnumerable<JSONNode> Childs { get { return _list; } }

        public void Add(JSONNode aItem)
        {
            _list.Add(aItem);
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal override JToken ToToken()
        {
            return new JArray(_list.Select(n => n.ToToken()));
        }
    }

    /// <summary>An object: its members in the order of the text, read by key or by position.</summary>
    public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        private readonly List<KeyValuePair<string, JSONNode>> _members = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNode this[string aKey]
        {
            // A key that is not present gives the shared Missing node, whose setters ignore
            // values. So obj["a"]["b"] = x with "a" absent stores nothing here, unlike SimpleJSON,
            // whose lazily created node adds "a" to the object on that assignment.
            get
            {
                int i = IndexOf(aKey);
                return i < 0 ? Missing : _members[i].Value;
            }
            set
            {
                int i = IndexOf(aKey);
                if (i < 0) _members.Add(new KeyValuePair<string, JSONNode>(aKey, value));
                else _members[i] = new KeyValuePair<string, JSONNode>(aKey, value);
            }
        }

        public override JSONNode this[int aIndex]
        {
            get { return aIndex < 0 || aIndex >= _members.Count ? Missing : _members[aIndex].Value; }
            set
            {
                if (aIndex >= 0 && aIndex < _members.Count)
                    _members[aIndex] = new KeyValuePair<string, JSONNode>(_members[aIndex].Key, value);
            }
        }

        public override int Count { get { return _members.Count; } }

        public IEnumerable<string> Keys { get { return _members.Select(m => m.Key); } }

        public override IEnumerable<JSONNode> Childs { get { return _members.Select(m => m.Value); } }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            return _members.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private int IndexOf(string aKey)
        {
            return _members.FindIndex(m => m.Key == aKey);
        }

        internal override JToken ToToken()
        {
            var obj = new JObject();
            foreach (var member in _members)
            {
                obj[member.Key] = member.Value.ToToken();
            }
            return obj;
        }
    }
}
