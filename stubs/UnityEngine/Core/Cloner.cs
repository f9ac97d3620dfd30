// Stand-in for Unity's Instantiate: copies the hierarchy and its serialized fields (lists, arrays, dictionaries and
// plain classes copied; references inside the copied hierarchy pointed at the copies; listeners retargeted likewise).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldPositionStays)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is ScriptableObject so)
			{
				var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
				var m = new Dictionary<object, object> { [so] = copy };
				CopyFields(so, copy, m);
				copy.name = so.name + "(Clone)";
				return copy;
			}
			var sourceGo = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = null;
			EngineDriver.Build(() =>
			{
				root = CopyObject(sourceGo, map);
				root.name = sourceGo.name + "(Clone)";
				foreach (var pair in map.ToList())
					if (pair.Key is Component src && !(src is Transform)) CopyFields(src, pair.Value, map);
				var t = root.transform;
				if (parent != null) t.SetParent(parent, worldPositionStays);
				if (position.HasValue) t.position = position.Value;
				if (rotation.HasValue) t.rotation = rotation.Value;
				if (!position.HasValue && parent != null && !worldPositionStays)
				{
					t.localPosition = sourceGo.transform.localPosition;
					t.localRotation = sourceGo.transform.localRotation;
				}
			});
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CopyObject(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
			{ tag = src.tag, layer = src.layer };
			map[src] = go;
			var st = src.transform;
			var t = go.transform;
			map[st] = t;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			if (st is RectTransform sr && t is RectTransform r)
			{
				r.anchorMin = sr.anchorMin; r.anchorMax = sr.anchorMax; r.pivot = sr.pivot; r.sizeDelta = sr.sizeDelta;
			}
			foreach (var c in src.components.Skip(1).Where(c => !c.destroyed))
			{
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.AddComponentInternal(copy);
				if (copy is MonoBehaviour mb) { EngineDriver.behaviours.Add(mb); mb.enabled = ((MonoBehaviour)c).enabled; }
				map[c] = copy;
			}
			foreach (var child in st.children.ToList())
				CopyObject(child.gameObject, map).transform.SetParent(t, false);
			if (!src.activeSelf) go.SetActive(false);
			return go;
		}

		static bool IsOdin(Type t)
		{
			for (; t != null; t = t.BaseType)
				if (t.Name == "SerializedMonoBehaviour" || t.Name == "SerializedScriptableObject") return true;
			return false;
		}

		static FieldInfo[] SerializedFields(Type type)
		{
			if (serialized.TryGetValue(type, out var list)) return list;
			var odin = IsOdin(type);
			var engine = type.Namespace != null && (type.Namespace.StartsWith("UnityEngine") || type.Namespace == "TMPro");
			var result = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType) && !engine) continue;
					var marked = f.IsPublic || f.GetCustomAttributes().Any(a => a is SerializeField || a.GetType().Name == "OdinSerializeAttribute");
					if (engine || marked && (odin || !f.IsInitOnly)) result.Add(f);
				}
			return serialized[type] = result.ToArray();
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			var odin = IsOdin(src.GetType());
			foreach (var f in SerializedFields(src.GetType()))
			{
				var v = f.GetValue(src);
				if (odin || v == null || Serializable(v.GetType())) f.SetValue(dst, CopyValue(v, map));
			}
		}

		// What Unity serializes; other references keep the value the copy was constructed with.
		static bool Serializable(Type t)
		{
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)
				|| !t.IsGenericType && t.IsSerializable || t.Namespace?.StartsWith("UnityEngine") == true;
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			switch (v)
			{
				// A null field stays null here, whereas Unity's own serializer, outside
				// SerializeReference, fills a null list, array or serializable class field with an
				// empty instance in the copy.
				case null: return null;
				case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
				case string _: return v;
				case Type _: return v;
				case Delegate d:
					var targets = d.GetInvocationList().Select(x => x.Target != null && map.TryGetValue(x.Target, out var t)
						? Delegate.CreateDelegate(x.GetType(), t, x.Method) : x);
					return Delegate.Combine(targets.ToArray());
			}
			var type = v.GetType();
			if (type.IsPrimitive || type.IsEnum || v is decimal) return v;
			// Through this map a plain object shared by two fields stays shared in the copy and
			// cycles close, whereas Unity's own serializer, outside SerializeReference, gives each
			// field its own copy.
			if (map.TryGetValue(v, out var done)) return done;
			if (v is Array a)
			{
				var copy = Array.CreateInstance(type.GetElementType(), a.Length);
				map[v] = copy;
				for (var i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && v is IDictionary dict)
			{
				var copy = (IDictionary)Activator.CreateInstance(type);
				map[v] = copy;
				foreach (DictionaryEntry e in dict) copy[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
				return copy;
			}
			if (type.IsGenericType && v is IList list)
			{
				var copy = (IList)Activator.CreateInstance(type);
				map[v] = copy;
				foreach (var e in list) copy.Add(CopyValue(e, map));
				return copy;
			}
			if (type.IsValueType)
			{
				if (type.Namespace == "UnityEngine") return v;
				var boxed = RuntimeHelpers.GetObjectValue(v);
				foreach (var f in type.GetFields(Fields)) f.SetValue(boxed, CopyValue(f.GetValue(v), map));
				return boxed;
			}
			var obj = type.GetConstructor(Fields, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
			map[v] = obj;
			// Every field of a plain class is copied here, private and readonly ones included,
			// whereas Unity serializes only public or SerializeField fields that are not readonly.
			foreach (var f in type.GetFields(Fields)) if (!f.IsNotSerialized) f.SetValue(obj, CopyValue(f.GetValue(v), map));
			return obj;
		}
	}
}
