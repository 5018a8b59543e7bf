using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CalvoMex.ApiStream
{
    /// <summary>
    /// One JSON value read from the stream (Newtonsoft.Json underneath): an object's keys and
    /// properties, or a value's text.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class JSONObject
    {
        private readonly JToken _token;

        private JSONObject(JToken token)
        {
            _token = token;
        }

        /// <summary>
        /// Parses one JSON text; dates stay the text Twitter sent.
        /// </summary>
        public static JSONObject Parse(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return new JSONObject(JToken.Load(reader));
            }
        }

        /// <summary>
        /// The property names of an object; null when this is not an object.
        /// </summary>
        public List<string> keys
        {
            get
            {
                var jObject = _token as JObject;
                return jObject == null ? null : jObject.Properties().Select(p => p.Name).ToList();
            }
        }

        /// <summary>
        /// The text of a value (numbers and booleans in invariant form), an object or array as
        /// compact JSON, null for JSON null.
        /// </summary>
        public string str
        {
            get
            {
                var jValue = _token as JValue;
                if (jValue == null)
                    return _token.ToString(Formatting.None);
                return jValue.Value == null ? null : System.Convert.ToString(jValue.Value, CultureInfo.InvariantCulture);
            }
        }

        public bool HasProperty(string key)
        {
            var jObject = _token as JObject;
            return jObject != null && jObject.Property(key) != null;
        }

        /// <summary>
        /// The named property of an object, or null.
        /// </summary>
        public JSONObject GetProperty(string key)
        {
            var jObject = _token as JObject;
            JToken value = jObject == null ? null : jObject[key];
            return value == null ? null : new JSONObject(value);
        }
    }
}
