// Stand-in for SimpleJSON's JSONNode: one value of parsed JSON, read by key and as text.
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public class JSONNode
    {
        private readonly JToken token;

        internal JSONNode(JToken token)
        {
            this.token = token;
        }

        // A key that is not there gives a node whose text is null.
        public JSONNode this[string aKey]
        {
            get
            {
                var obj = token as JObject;
                return new JSONNode(obj == null ? null : obj[aKey]);
            }
        }

        public string Value
        {
            get
            {
                if (token == null || token.Type == JTokenType.Null)
                    return null;
                var value = token as JValue;
                if (value != null)
                    return System.Convert.ToString(value.Value, CultureInfo.InvariantCulture);
                return token.ToString(Formatting.None);
            }
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }
    }
}
