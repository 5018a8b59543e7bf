using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CalvoMex.ApiStream
{
    /// <summary>
    /// One JSON value of the stream (Newtonsoft.Json underneath): an object's keys and
    /// properties, or a value's text.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class JSONObject
    {
        private readonly JToken _token;

        public JSONObject(string json) : this(JToken.Parse(json))
        {
        }

        public JSONObject(JToken token)
        {
            _token = token;
        }

        /// <summary>
        /// The property names of an object; null when this is not an object.
        /// </summary>
        public List<string> keys
        {
            get
            {
                var o = _token as JObject;
                return o == null ? null : o.Properties().Select(p => p.Name).ToList();
            }
        }

        /// <summary>
        /// The text of a value; an object or array as compact JSON; null for JSON null.
        /// </summary>
        public string str
        {
            get
            {
                var v = _token as JValue;
                if (v == null)
                    return _token.ToString(Formatting.None);
                return v.Value == null ? null : System.Convert.ToString(v.Value, CultureInfo.InvariantCulture);
            }
        }

        public bool HasProperty(string key)
        {
            var o = _token as JObject;
            return o != null && o.Property(key) != null;
        }

        public JSONObject GetProperty(string key)
        {
            var o = _token as JObject;
            JToken value = o == null ? null : o[key];
            return value == null ? null : new JSONObject(value);
        }

        public override string ToString()
        {
            return _token.ToString(Formatting.None);
        }
    }
}
