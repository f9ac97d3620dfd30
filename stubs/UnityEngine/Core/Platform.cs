// Stand-in for Unity's Time, Input, Screen, Application, SystemInfo, QualitySettings and PlayerPrefs.
// It reports the editor on Linux; input is the state the host or a test sets through EngineDriver.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxEditor = 16 }
	public enum DeviceType { Handheld = 1, Desktop = 3 }
	public enum OperatingSystemFamily { Linux = 3 }
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }
	public static class SleepTimeout { public const int NeverSleep = -1; }

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>
		/// Here this only steps forward when a frame advances; in Unity it is wall-clock time that
		/// also moves within a frame.
		/// </summary>
		public static float realtimeSinceStartup => unscaledTime;
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}

		internal static void ResetTime()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), heldLastFrame = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> downNow = new HashSet<KeyCode>(), upNow = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Dictionary<string, float> axesThisFrame = new Dictionary<string, float>(), axesLastFrame = new Dictionary<string, float>();
		internal static Vector3 mousePositionValue;
		internal static Touch[] touchesValue = new Touch[0];
		internal static string[] joystickNames = new string[0];

		internal static void Set(KeyCode key, bool down)
		{
			if (down) { held.Add(key); pressed.Add(key); }
			else held.Remove(key);
		}

		internal static void BeginFrame()
		{
			downNow.Clear(); upNow.Clear();
			foreach (var k in pressed.Where(k => !heldLastFrame.Contains(k))) downNow.Add(k);
			foreach (var k in heldLastFrame.Where(k => !held.Contains(k))) upNow.Add(k);
			foreach (var k in pressed.Where(k => !held.Contains(k))) upNow.Add(k);
			pressed.Clear();
			axesLastFrame = axesThisFrame;
			axesThisFrame = new Dictionary<string, float>(axes);
			heldLastFrame.Clear();
			heldLastFrame.UnionWith(held);
		}

		internal static void ResetInput()
		{
			held.Clear(); heldLastFrame.Clear(); pressed.Clear(); downNow.Clear(); upNow.Clear(); axes.Clear();
			mousePositionValue = Vector3.zero;
			touchesValue = new Touch[0];
			joystickNames = new string[0];
		}

		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition => mousePositionValue;
		public static Touch[] touches => touchesValue.ToArray();
		public static int touchCount => touchesValue.Length;
		public static Touch GetTouch(int index) => touchesValue[index];
		public static bool GetKey(KeyCode key) => held.Contains(key) || downNow.Contains(key);
		public static bool GetKeyDown(KeyCode key) => downNow.Contains(key);
		public static bool GetKeyUp(KeyCode key) => upNow.Contains(key);
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
		/// <summary>
		/// An axis that was never set reads 0 in this stub, unlike Unity, which throws an
		/// ArgumentException for an axis not set up in the Input Manager.
		/// </summary>
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
		public static bool GetButtonDown(string buttonName) => GetAxis(buttonName) != 0f && !(axesLastFrame.TryGetValue(buttonName, out var v) && v != 0f);
		public static string[] GetJoystickNames() => joystickNames.ToArray();
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1080;
		public static int height { get; private set; } = 1920;
		public static int sleepTimeout { get; set; }
		// The display's own resolution: the game's SetResolution changes only the rendering size above.
		internal static int displayWidth = 1080, displayHeight = 1920;
		public static Resolution currentResolution => new Resolution { width = displayWidth, height = displayHeight, refreshRate = 60 };
		/// <summary>
		/// The size changes at once and the fullscreen argument is ignored; Unity applies a
		/// resolution switch only after the current frame ends.
		/// </summary>
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public static class Application
	{
		internal static RuntimePlatform platformValue = RuntimePlatform.LinuxEditor;
		public static bool isEditor => platform == RuntimePlatform.LinuxEditor || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor;
		public static RuntimePlatform platform => platformValue;
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// This is the directory of the running program; in the Unity editor it is the project's
		/// Assets folder.
		/// </summary>
		public static string dataPath => AppContext.BaseDirectory;
		/// <summary>
		/// This is fixed at a local network, whatever the machine's real connection is.
		/// </summary>
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// This only logs the address; nothing is opened, unlike Unity, which hands the URL to the
		/// system.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
		public static void Quit()
		{
			// In the Unity editor, Quit is ignored; this stub instead sends OnApplicationQuit,
			// saves the prefs and marks the quit as requested, once.
			if (EngineDriver.QuitRequested) return;
			EngineDriver.SendApplicationMessage("OnApplicationQuit");
			PlayerPrefs.Save();
			EngineDriver.QuitRequested = true;
			Debug.Log("Application.Quit");
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get; set; } = "editor-" + Environment.MachineName;
		internal static string deviceModelValue = "PC";
		internal static DeviceType deviceTypeValue = DeviceType.Desktop;
		internal static int memoryValue = 16384;
		public static string deviceModel => deviceModelValue;
		public static string deviceName => Environment.MachineName;
		public static DeviceType deviceType => deviceTypeValue;
		public static string operatingSystem => "Linux";
		public static OperatingSystemFamily operatingSystemFamily => OperatingSystemFamily.Linux;
		public static int systemMemorySize => memoryValue;

		// The editor on a Linux desktop with its default screen; a test may pose as another device through EngineDriver.
		internal static void ResetDevice()
		{
			Application.platformValue = RuntimePlatform.LinuxEditor;
			deviceModelValue = "PC";
			deviceTypeValue = DeviceType.Desktop;
			memoryValue = 16384;
			EngineDriver.SetScreen(1080, 1920);
		}
	}

	public static class QualitySettings
	{
		static int level = 5;
		public static void SetQualityLevel(int index) => level = index;
		public static int GetQualityLevel() => level;
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string file;

		/// Stand-in extra: keeps the prefs in a file (the host's saved game); loads it now.
		public static void UseFile(string path)
		{
			file = path;
			values.Clear();
			if (!File.Exists(path)) return;
			foreach (var line in File.ReadAllLines(path))
			{
				var parts = line.Split('\t');
				if (parts.Length < 3) continue;
				var v = Uri.UnescapeDataString(parts[2]);
				values[Uri.UnescapeDataString(parts[1])] = parts[0] == "i" ? int.Parse(v) : parts[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
			}
		}

		internal static void ResetPrefs() { values.Clear(); file = null; }

		public static void Save()
		{
			// Without an earlier UseFile call, nothing is written, unlike Unity, which always
			// saves to the platform's own store.
			if (file == null) return;
			File.WriteAllLines(file, values.Select(kv => $"{(kv.Value is int ? "i" : kv.Value is float ? "f" : "s")}\t{Uri.EscapeDataString(kv.Key)}\t"
				+ Uri.EscapeDataString(kv.Value is float f ? f.ToString(System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString())));
		}

		public static bool HasKey(string key) => values.ContainsKey(key);
		public static void DeleteKey(string key) => values.Remove(key);
		public static void DeleteAll() => values.Clear();
		public static void SetInt(string key, int value) => values[key] = value;
		public static void SetFloat(string key, float value) => values[key] = value;
		public static void SetString(string key, string value) => values[key] = value;
		public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
	}
}
