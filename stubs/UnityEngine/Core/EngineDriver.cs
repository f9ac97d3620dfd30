// The engine stand-in's driver (not Unity API): steps frames (time, messages, coroutines, triggers, destroys),
// registers scenes, prefabs and resources for the host, sets input, and resets everything between tests.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineDriver
	{
		internal class PendingInvoke { public MonoBehaviour owner; public string method; public float at; }

		static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<(Object obj, float at)> timedDestroys = new List<(Object, float)>();
		static List<Action> later = new List<Action>();
		internal static readonly Dictionary<string, (int index, Action build)> scenes = new Dictionary<string, (int, Action)>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static string pendingScene;
		static int deferDepth;
		static float fixedTime;

		/// Raised by Reset, so that stand-ins with static state can clear it.
		public static event Action OnReset;
		/// Set by Application.Quit.
		public static bool QuitRequested { get; internal set; }
		internal static bool Deferring => deferDepth > 0;

		internal static void Register(GameObject go) => objects.Add(go);
		internal static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.destroyed && !g.isAsset && g.transform.root.gameObject.isAsset == false);
		internal static IEnumerable<ScriptableObject> ScriptableObjects() => scriptables.Where(s => !s.destroyed);

		/// Runs a callback at the start of the next frame (stand-ins use it for asynchronous answers).
		public static void Later(Action action) => later.Add(action);

		/// Builds objects as a scene or prefab is deserialized: Awake/OnEnable run once the build has finished.
		public static void Build(Action build)
		{
			var before = new HashSet<GameObject>(objects);
			deferDepth++;
			try { build(); }
			finally { deferDepth--; }
			if (Deferring) return;
			foreach (var g in objects.Where(g => !before.Contains(g)).ToList())
				if (g.activeInHierarchy) Lifecycle.Activate(g);
		}

		/// A prefab asset: it and its children get no messages, survive scene loads, and are cloned by Instantiate.
		/// Parent children to it before adding their components.
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = null;
			Build(() => { go = new GameObject(name) { isAsset = true }; });
			return go;
		}

		public static void RegisterScene(string name, int buildIndex, Action build) => scenes[name] = (buildIndex, build);
		public static void RegisterResource(string path, Object asset) => resources[path] = asset;

		public static void SetKey(KeyCode key, bool down) => Input.Set(key, down);
		public static void SetMouseButton(int button, bool down) => Input.Set((KeyCode)((int)KeyCode.Mouse0 + button), down);
		public static void SetMousePosition(Vector3 position) => Input.mousePositionValue = position;
		public static void SetTouches(params Touch[] touches) => Input.touchesValue = touches;
		public static void SetAxis(string axis, float value) => Input.axes[axis] = value;
		public static void SetJoystickNames(params string[] names) => Input.joystickNames = names;
		/// Poses a display of this resolution, rendered at it until the game sets another.
		public static void SetScreen(int width, int height)
		{
			Screen.displayWidth = width;
			Screen.displayHeight = height;
			Screen.SetResolution(width, height, true);
		}
		public static void SetDevice(RuntimePlatform platform, DeviceType type, string model, int systemMemorySize)
		{
			Application.platformValue = platform;
			SystemInfo.deviceTypeValue = type;
			SystemInfo.deviceModelValue = model;
			SystemInfo.memoryValue = systemMemorySize;
		}

		public static void RunFrames(int count, float deltaTime = 1f / 60f)
		{
			for (var i = 0; i < count; i++) Step(deltaTime);
		}

		public static void RunSeconds(float seconds, float deltaTime = 1f / 60f)
		{
			var end = Time.unscaledTime + seconds - deltaTime * 0.5f;
			while (Time.unscaledTime < end && !QuitRequested) Step(deltaTime);
		}

		public static void Step(float deltaTime = 1f / 60f)
		{
			if (pendingScene != null) LoadPendingScene();
			Time.Advance(deltaTime);
			Input.BeginFrame();
			var calls = later;
			later = new List<Action>();
			foreach (var a in calls) Guard(a);

			var live = behaviours.Where(b => !b.destroyed).ToList();
			foreach (var b in live.Where(b => !b.started && b.awoken && b.isActiveAndEnabled))
			{
				b.started = true;
				Lifecycle.Call(b, "Start");
			}
			while (Time.timeScale > 0f && fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				fixedTime += Time.fixedDeltaTime;
				Broadcast(live, "FixedUpdate");
				Physics.StepTriggers();
			}
			Broadcast(live, "Update");
			RunCoroutines(Coroutine.Phase.Update);
			foreach (var i in invokes.Where(i => Time.time >= i.at).ToList())
			{
				invokes.Remove(i);
				if (i.owner != null) Lifecycle.Call(i.owner, i.method);
			}
			foreach (var t in timedDestroys.Where(t => Time.time >= t.at).ToList())
			{
				timedDestroys.Remove(t);
				QueueDestroy(t.obj);
			}
			Broadcast(live, "LateUpdate");
			FlushDestroys();
			if (pendingScene != null) LoadPendingScene();
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static void Broadcast(List<MonoBehaviour> live, string message)
		{
			foreach (var b in live)
				if (!b.destroyed && b.started && b.isActiveAndEnabled) Lifecycle.Call(b, message);
		}

		static void RunCoroutines(Coroutine.Phase phase)
		{
			foreach (var c in coroutines.ToList()) c.Advance(phase);
			coroutines.RemoveAll(c => c.done);
		}

		/// Sends OnApplicationPause/OnApplicationFocus/OnApplicationQuit to every live behaviour.
		public static void SendApplicationMessage(string message, params object[] args)
		{
			foreach (var b in behaviours.Where(b => !b.destroyed && b.isActiveAndEnabled).ToList()) Lifecycle.Call(b, message, args);
		}

		internal static void QueueDestroy(Object obj) { if (!toDestroy.Contains(obj)) toDestroy.Add(obj); }
		internal static void DestroyAfter(Object obj, float t) => timedDestroys.Add((obj, Time.time + t));

		static void FlushDestroys()
		{
			while (toDestroy.Count > 0)
			{
				var list = toDestroy.ToList();
				toDestroy.Clear();
				foreach (var o in list) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			switch (obj)
			{
				case GameObject go:
					var all = go.Hierarchy().ToList();
					foreach (var g in all)
						foreach (var mb in g.components.OfType<MonoBehaviour>().Where(m => !m.destroyed).ToList()) Lifecycle.Disable(mb);
					foreach (var g in all)
						foreach (var c in g.components.ToList()) DestroyComponent(c);
					go.transform.parent?.children.Remove(go.transform);
					foreach (var g in all) { g.destroyed = true; objects.Remove(g); }
					break;
				case Transform _:
					Debug.LogError("Can't destroy Transform component. Destroy the GameObject instead.");
					break;
				case Component c:
					if (c is MonoBehaviour m) Lifecycle.Disable(m);
					DestroyComponent(c);
					c.gameObject.components.Remove(c);
					break;
				default:
					obj.destroyed = true;
					break;
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb && mb.awoken) Lifecycle.Call(mb, "OnDestroy");
			c.destroyed = true;
			if (c is MonoBehaviour b) behaviours.Remove(b);
			coroutines.RemoveAll(r => r.owner == (object)c);
		}

		internal static void LoadPendingScene()
		{
			var name = pendingScene;
			pendingScene = null;
			if (!scenes.TryGetValue(name, out var entry))
			{
				Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			foreach (var g in objects.Where(g => !g.destroyed && !g.isAsset && g.transform.parent == null
				&& g.scene.handle != Scene.DontDestroy.handle).ToList())
				DestroyNow(g);
			SceneManager.activeScene = new Scene(name);
			Build(entry.build);
		}

		/// Destroys every object and clears the engine's state (scenes and resources stay registered unless cleared).
		public static void Reset(bool clearRegistrations = true)
		{
			foreach (var g in objects.ToList()) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
			foreach (var s in scriptables) s.destroyed = true;
			objects.Clear(); behaviours.Clear(); scriptables.Clear(); coroutines.Clear(); invokes.Clear();
			toDestroy.Clear(); timedDestroys.Clear(); later.Clear();
			if (clearRegistrations) { scenes.Clear(); resources.Clear(); }
			pendingScene = null;
			deferDepth = 0;
			fixedTime = 0f;
			QuitRequested = false;
			Time.ResetTime();
			Input.ResetInput();
			SystemInfo.ResetDevice();
			PlayerPrefs.ResetPrefs();
			Physics.ResetPhysics();
			SceneManager.ResetScenes();
			OnReset?.Invoke();
		}
	}
}
