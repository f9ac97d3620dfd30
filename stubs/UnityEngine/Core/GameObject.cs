// Stand-in for Unity's GameObject: components, active state, tags and lookups; messages run on the engine stand-in's frames.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;
		bool active = true;
		internal Scene sceneRef;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, Array.Empty<Type>()) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			sceneRef = SceneManager.GetActiveScene();
			var rect = components.Contains(typeof(RectTransform));
			AddComponentInternal(rect ? new RectTransform() : new Transform());
			EngineDriver.Register(this);
			foreach (var t in components.Where(t => t != typeof(RectTransform) && t != typeof(Transform)))
				AddComponent(t);
		}

		public Transform transform => (Transform)components[0];
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Scene scene => sceneRef;
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed) return false;
				for (var t = transform; t != null; t = t.parent)
					if (!t.gameObject.active || t.gameObject.isAsset) return false;
				return true;
			}
		}
		/// <summary>
		/// Any string is compared as it stands, so a tag that is not defined gives false in this
		/// stub, unlike Unity, which reports an error for a tag missing from the project's tag
		/// list.
		/// </summary>
		public bool CompareTag(string t) => tag == t;

		public void SetActive(bool value)
		{
			if (active == value || destroyed) return;
			var before = Hierarchy().Where(g => g.activeInHierarchy).ToList();
			active = value;
			if (value) Lifecycle.Activated(this);
			else Lifecycle.Deactivated(before);
		}

		internal IEnumerable<GameObject> Hierarchy()
		{
			yield return this;
			foreach (var c in transform.children.ToList())
				foreach (var g in c.gameObject.Hierarchy()) yield return g;
		}

		internal Component AddComponentInternal(Component c)
		{
			c.gameObjectRef = this;
			c.name = name;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform))
			{
				if (transform is RectTransform r) return r;
				var rt = new RectTransform();
				transform.CopyTo(rt);
				rt.gameObjectRef = this;
				rt.name = name;
				components[0] = rt;
				return rt;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			AddComponentInternal(c);
			Lifecycle.Added(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
		public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public Component GetComponentInChildren(Type type) => GetComponentsInChildren(type, false).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive)
			=> Hierarchy().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
			=> Hierarchy().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents(type)).ToArray();
		public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (var t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
				return EngineDriver.SceneObjects().Where(g => g.transform.parent == null && g.activeInHierarchy)
					.Select(g => g.transform.Find(name.Substring(name.IndexOf('/') + 1)) is Transform t && g.name == name.Split('/')[0] ? t.gameObject : null)
					.FirstOrDefault(g => g != null && g.activeInHierarchy);
			return EngineDriver.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		/// <summary>
		/// A tag that no object carries gives an empty array (and null from the single-object
		/// lookups above), unlike Unity, which throws a UnityException when the tag is not defined
		/// in the project.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
			=> EngineDriver.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
	}
}
