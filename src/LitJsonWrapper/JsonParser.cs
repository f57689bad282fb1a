using System;
using System.Collections.Generic;
using LitJson;

namespace LitJsonWrapper {

    /// <summary>
    /// Reads JSON text with LitJson into the wrapper's structs: objects become JsonObject, arrays
    /// JsonList, and the values are boxed as string, int, long, double or bool (null stays null).
    /// </summary>
    public static class JsonParser {

        /// <summary>
        /// The text must hold a JSON object at its root.
        /// </summary>
        public static JsonObject ParseJson(string json) {
            JsonData root = JsonMapper.ToObject(json);
            if (!root.IsObject) {
                throw new FormatException("The root of the JSON text is not an object");
            }
            return (JsonObject)Convert(root);
        }

        private static object Convert(JsonData data) {
            if (data == null) {
                return null;
            }
            switch (data.GetJsonType()) {
                case JsonType.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (string key in data.Keys) {
                        dict[key] = Convert(data[key]);
                    }
                    return new JsonObject { dict = dict };
                case JsonType.Array:
                    List<object> list = new List<object>(data.Count);
                    for (int i = 0; i < data.Count; i++) {
                        list.Add(Convert(data[i]));
                    }
                    return new JsonList { list = list };
                case JsonType.String:
                    return (string)data;
                case JsonType.Int:
                    return (int)data;
                case JsonType.Long:
                    return (long)data;
                case JsonType.Double:
                    return (double)data;
                case JsonType.Boolean:
                    return (bool)data;
                default:
                    return null;
            }
        }
    }
}
