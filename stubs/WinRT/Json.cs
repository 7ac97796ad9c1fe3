// Stand-in for the WinRT namespace Windows.Data.Json (not available under Mono): the JSON object,
// array and value readers the program uses, handing on to Newtonsoft.Json. As in WinRT, a Get*
// call on a missing key or a value of another type throws.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Windows.Data.Json
{
    public sealed class JsonObject
    {
        private readonly JObject obj;

        internal JsonObject(JObject obj)
        {
            this.obj = obj;
        }

        public static JsonObject Parse(string input)
        {
            // Strings stay strings (no date conversion), as WinRT keeps them.
            using (var reader = new JsonTextReader(new StringReader(input)) { DateParseHandling = DateParseHandling.None })
            {
                return new JsonObject(JObject.Load(reader));
            }
        }

        public bool ContainsKey(string key)
        {
            return obj.ContainsKey(key);
        }

        public double GetNamedNumber(string name)
        {
            return (double)JsonValue.Expect(obj[name], JTokenType.Integer, JTokenType.Float);
        }

        public string GetNamedString(string name)
        {
            return (string)JsonValue.Expect(obj[name], JTokenType.String);
        }

        public bool GetNamedBoolean(string name)
        {
            return (bool)JsonValue.Expect(obj[name], JTokenType.Boolean);
        }

        public JsonObject GetNamedObject(string name)
        {
            return new JsonObject((JObject)JsonValue.Expect(obj[name], JTokenType.Object));
        }

        public JsonArray GetNamedArray(string name)
        {
            return new JsonArray((JArray)JsonValue.Expect(obj[name], JTokenType.Array));
        }

        public JsonValue GetNamedValue(string name)
        {
            return new JsonValue(obj[name] ?? throw new KeyNotFoundException("JSON key not found"));
        }
    }

    public sealed class JsonArray : IEnumerable<JsonValue>
    {
        private readonly JArray array;

        internal JsonArray(JArray array)
        {
            this.array = array;
        }

        public IEnumerator<JsonValue> GetEnumerator()
        {
            foreach (JToken token in array)
            {
                yield return new JsonValue(token);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class JsonValue
    {
        private readonly JToken token;

        internal JsonValue(JToken token)
        {
            this.token = token;
        }

        public JsonValueType ValueType
        {
            get
            {
                switch (token.Type)
                {
                    case JTokenType.Boolean: return JsonValueType.Boolean;
                    case JTokenType.Integer:
                    case JTokenType.Float: return JsonValueType.Number;
                    case JTokenType.String: return JsonValueType.String;
                    case JTokenType.Array: return JsonValueType.Array;
                    case JTokenType.Object: return JsonValueType.Object;
                    default: return JsonValueType.Null;
                }
            }
        }

        public JsonObject GetObject()
        {
            return new JsonObject((JObject)Expect(token, JTokenType.Object));
        }

        internal static JToken Expect(JToken token, params JTokenType[] types)
        {
            if (token == null)
            {
                throw new KeyNotFoundException("JSON key not found");
            }
            if (Array.IndexOf(types, token.Type) < 0)
            {
                throw new InvalidOperationException("JSON value is " + token.Type + ", not of the expected type");
            }
            return token;
        }
    }

    public enum JsonValueType
    {
        Null, Boolean, Number, String, Array, Object
    }
}
