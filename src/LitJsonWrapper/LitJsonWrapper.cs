/*
 * Provides read-only typed views over parsed JSON data: JsonList wraps a list of boxed elements
 * and JsonObject wraps a dictionary of boxed fields. Every typed accessor funnels into a private
 * Get that unboxes with a direct cast, so the caller must ask for the exact stored type. Both
 * structs rely on their public list or dict field being set first.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LitJson;


namespace LitJsonWrapper {

    /// <summary>
    /// Being a struct, a default JsonList has a null list, so Count, the accessors and enumeration
    /// need the list field assigned before use.
    /// </summary>
    public struct JsonList: System.Collections.IEnumerable {
        public List<object> list;

        public JsonType Type {
            get { return JsonType.Array; }
        }

        /// <summary>
        /// The number of JSON elements in this list-
        /// </summary>
        public int Count {
            get { return list.Count; }
        }

        public int Int(int index) {
            return Get<int>(index);
        }

        public long Long(int index) {
            return Get<long>(index);
        }

        public float Float(int index) {
            // Reads the element as a boxed double and narrows it, so a value stored as double 0.1
            // comes back as the nearest float.
            return (float)Get<double>(index);
        }

        public double Double(int index) {
            return Get<double>(index);
        }

        public string String(int index) {
            return Get<string>(index);
        }

        public bool Boolean(int index) {
            return Get<bool>(index);
        }

        public JsonObject Object(int index) {
            return Get<JsonObject>(index);
        }

        public JsonList List(int index) {
            return Get<JsonList>(index);
        }

        private T Get<T>(int index) {
            // A direct cast of a boxed value only succeeds for the exact stored type, so Int on a
            // boxed long throws InvalidCastException; a bad index throws
            // ArgumentOutOfRangeException.
            return (T)list[index];
        }

        public System.Collections.IEnumerator GetEnumerator() {
            // Yields elements in list order, boxed as stored, so callers must cast each item
            // themselves.
            foreach (var elem in list)
                yield return elem;
        }
    }

    public struct JsonObject {
        public Dictionary<string, object> dict;

        public JsonType Type {
            get { return JsonType.Object; }
        }

        /// <summary>
        /// Check whether this object contains a specific key
        /// </summary>
        /// <returns>True if the field is here</returns>
        public bool Contains(string name) {
            // Call this before a typed accessor when a field may be absent, since Get throws on a
            // missing key.
            return dict.ContainsKey(name);
        }

        public int Int(string name) {
            return Get<int>(name);
        }

        public long Long(string name) {
            return Get<long>(name);
        }

        public float Float(string name) {
            return (float)Get<double>(name);
        }

        public double Double(string name) {
            return Get<double>(name);
        }

        public string String(string name) {
            return Get<string>(name);
        }

        public bool Boolean(string name) {
            return Get<bool>(name);
        }

        public JsonObject Object(string name) {
            return Get<JsonObject>(name);
        }

        public JsonList List(string name) {
            return Get<JsonList>(name);
        }

        private T Get<T>(string name) {
            // A missing key throws KeyNotFoundException, and a wrongly typed request throws
            // InvalidCastException, as in JsonList.Get.
            return (T)dict[name];
        }
    }
}
