// Stand-in for Unity's Component, Behaviour, MonoBehaviour and ScriptableObject: messages, enabled state, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectRef;
		public GameObject gameObject => gameObjectRef;
		public Transform transform => gameObjectRef?.transform;
		public override string name { get => gameObjectRef != null ? gameObjectRef.name : base.name; set { if (gameObjectRef != null) gameObjectRef.name = value; else base.name = value; } }
		public bool CompareTag(string t) => gameObject.CompareTag(t);
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get => isEnabled;
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (this is MonoBehaviour mb) Lifecycle.EnabledChanged(mb);
			}
		}
		public bool isActiveAndEnabled => isEnabled && gameObject != null && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnableCalled;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine(this, routine);
			EngineDriver.coroutines.Add(c);
			c.Advance(Coroutine.Phase.Start);
			return c;
		}
		/// <summary>
		/// Only a parameterless method is found; a missing one makes Find return null and this
		/// throws NullReferenceException, whereas Unity logs an error that the coroutine couldn't
		/// be started and returns null.
		/// </summary>
		public Coroutine StartCoroutine(string methodName)
			=> StartCoroutine((IEnumerator)Lifecycle.Find(GetType(), methodName, 0).Invoke(this, null));
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
		public void StopAllCoroutines()
		{
			foreach (var c in EngineDriver.coroutines.Where(c => c.owner == (object)this)) c.done = true;
		}

		public void Invoke(string methodName, float time)
			=> EngineDriver.invokes.Add(new EngineDriver.PendingInvoke { owner = this, method = methodName, at = Time.time + time });
	}

	public class ScriptableObject : Object
	{
		public ScriptableObject() { EngineDriver.scriptables.Add(this); }
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			// Unity leaves a ScriptableObject made by CreateInstance with an empty name; this stub
			// names it after its type.
			so.name = type.Name;
			Lifecycle.Call(so, "Awake");
			Lifecycle.Call(so, "OnEnable");
			return so;
		}
	}

	/// Runs Unity's messages on behaviours by name, as the engine does.
	static class Lifecycle
	{
		static readonly Dictionary<(Type, string, int), System.Reflection.MethodInfo> cache = new Dictionary<(Type, string, int), System.Reflection.MethodInfo>();

		internal static System.Reflection.MethodInfo Find(Type type, string name, int args)
		{
			if (cache.TryGetValue((type, name, args), out var m)) return m;
			const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
				| System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
				m = t.GetMethods(flags).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
			return cache[(type, name, args)] = m;
		}

		internal static object Call(object target, string name, params object[] args)
		{
			var m = Find(target.GetType(), name, args.Length);
			if (m == null) return null;
			try
			{
				var result = m.Invoke(target, args);
				if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
				return result;
			}
			catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return null;
		}

		internal static void Added(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			EngineDriver.behaviours.Add(mb);
			if (!EngineDriver.Deferring && mb.gameObject.activeInHierarchy) Wake(mb);
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.onEnableCalled = true;
				Call(mb, "OnEnable");
			}
		}

		internal static void Activate(GameObject g)
		{
			foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
				if (!mb.destroyed && g.activeInHierarchy) Wake(mb);
		}

		internal static void Activated(GameObject root)
		{
			if (EngineDriver.Deferring) return;
			foreach (var g in root.Hierarchy().ToList())
				if (g.activeInHierarchy) Activate(g);
		}

		internal static void Deactivated(IEnumerable<GameObject> wereActive)
		{
			foreach (var g in wereActive.Where(g => !g.activeInHierarchy))
				foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
				{
					foreach (var c in EngineDriver.coroutines.Where(c => c.owner == mb)) c.done = true;
					Disable(mb);
				}
		}

		internal static void Disable(MonoBehaviour mb)
		{
			if (!mb.onEnableCalled) return;
			mb.onEnableCalled = false;
			Call(mb, "OnDisable");
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.destroyed || mb.gameObject == null || !mb.gameObject.activeInHierarchy || EngineDriver.Deferring) return;
			if (mb.enabled) Wake(mb);
			else Disable(mb);
		}
	}
}
