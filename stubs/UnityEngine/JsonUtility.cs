// Stand-in for Unity's UnityEngine.JsonUtility (FromJson): JSON of serialized fields only (public or [SerializeField], not [NonSerialized]),
// nested [Serializable] types, arrays and List<T>, enums as numbers; no properties, dictionaries or object references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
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
