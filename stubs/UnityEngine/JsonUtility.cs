// Stand-in for Unity's UnityEngine.JsonUtility: JSON of serialized fields only (public or [SerializeField], not [NonSerialized]),
// nested [Serializable] types, arrays and List<T>, enums as numbers; no properties, dictionaries or object references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint })) Write(w, obj, obj.GetType());
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            try
            {
                using var doc = JsonDocument.Parse(json);
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                return (T)Read(doc.RootElement, typeof(T), Activator.CreateInstance(typeof(T), true));
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        static Type Element(Type t) => t.IsArray ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool Serializable(Type t)
        {
            Type e = Element(t);
            if (e != null) return Element(e) == null && Serializable(e);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            return !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true
                && t.IsDefined(typeof(SerializableAttribute), false);
        }

        // Base class fields first; the engine's own base classes add none.
        static List<FieldInfo> Fields(Type t)
        {
            var list = new List<FieldInfo>();
            for (; t != null && t != typeof(object) && (t.IsValueType || t.Assembly != typeof(JsonUtility).Assembly); t = t.BaseType)
                list.InsertRange(0, Array.FindAll(t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly),
                    f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType)));
            return list;
        }

        // Like Unity, a null string, list or nested object is written as "", [] or an object of defaults; nesting stops at depth 10.
        static void Write(Utf8JsonWriter w, object v, Type t, int depth = 0)
        {
            Type e = Element(t);
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToDecimal(v));
            else if (e != null)
            {
                w.WriteStartArray();
                if (v != null) foreach (object x in (IEnumerable)v) Write(w, x, e, depth + 1);
                w.WriteEndArray();
            }
            else
            {
                w.WriteStartObject();
                if (v != null || depth < 10)
                {
                    v ??= Activator.CreateInstance(t, true);
                    foreach (FieldInfo f in Fields(t)) { w.WritePropertyName(f.Name); Write(w, f.GetValue(v), f.FieldType, depth + 1); }
                }
                w.WriteEndObject();
            }
        }

        // Fields absent from the JSON keep their value; null strings, lists and nested objects become "", empty or defaults, as Unity never leaves them null.
        static object Read(JsonElement j, Type t, object existing, int depth = 0)
        {
            Type e = Element(t);
            if (t == typeof(string)) return j.ValueKind == JsonValueKind.String ? j.GetString() : "";
            if (t == typeof(bool)) return j.GetBoolean();
            if (t.IsEnum) return Enum.ToObject(t, j.GetInt64());
            if (t == typeof(float)) return j.GetSingle();
            if (t == typeof(double)) return j.GetDouble();
            if (t.IsPrimitive) return Convert.ChangeType(j.GetDecimal(), t);
            if (e != null)
            {
                var items = new List<object>();
                if (j.ValueKind == JsonValueKind.Array) foreach (JsonElement x in j.EnumerateArray()) items.Add(Read(x, e, null, depth + 1));
                IList result = t.IsArray ? Array.CreateInstance(e, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++) if (t.IsArray) result[i] = items[i]; else result.Add(items[i]);
                return result;
            }
            object o = existing ?? Activator.CreateInstance(t, true);
            foreach (FieldInfo f in Fields(t))
            {
                object v = f.GetValue(o);
                if (j.ValueKind == JsonValueKind.Object && j.TryGetProperty(f.Name, out JsonElement p)) v = Read(p, f.FieldType, v, depth + 1);
                else if (v == null && depth < 10) v = Read(default, f.FieldType, null, depth + 1);
                f.SetValue(o, v);
            }
            return o;
        }
    }
}
