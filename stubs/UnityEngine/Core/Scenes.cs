// Stand-in for Unity's SceneManager and Resources: scenes are builders the host registers by name and build index,
// resources are assets the host registers by path.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		static int nextHandle = 1;
		internal static readonly Scene DontDestroy = new Scene("DontDestroyOnLoad", -1);
		public string name { get; }
		public int buildIndex { get; }
		public int handle { get; }
		internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; handle = nextHandle++; }
		public bool isLoaded => handle == SceneManager.activeScene.handle || handle == DontDestroy.handle;
		public bool IsValid() => handle != 0;
		public GameObject[] GetRootGameObjects()
		{
			var h = handle;
			return EngineDriver.SceneObjects().Where(g => g.transform.parent == null && g.scene.handle == h).ToArray();
		}
	}

	public static class SceneManager
	{
		internal static Scene activeScene = new Scene("Boot", 0);
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static int sceneCountInBuildSettings => EngineDriver.scenes.Count;
		public static Scene GetActiveScene() => activeScene;
		public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName);
		public static void LoadScene(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
			=> LoadSceneAsync(EngineDriver.scenes.FirstOrDefault(s => s.Value.index == sceneBuildIndex).Key ?? ("#" + sceneBuildIndex));
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			var op = new AsyncOperation();
			EngineDriver.pendingScene = (sceneName, op);
			return op;
		}
		public static void MoveGameObjectToScene(GameObject go, Scene scene) => go.sceneRef = scene;
		internal static void RaiseLoaded()
		{
			Time.levelLoadTime = Time.time;
			sceneLoaded?.Invoke(activeScene, LoadSceneMode.Single);
		}
		internal static void ResetScenes() { activeScene = new Scene("Boot", 0); sceneLoaded = null; }
	}
}

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type type)
			=> EngineDriver.resources.TryGetValue(path, out var o) && type.IsInstanceOfType(o) ? o : null;
		public static T[] LoadAll<T>(string path) where T : Object
			=> EngineDriver.resources.Where(kv => kv.Key.StartsWith(path)).Select(kv => kv.Value).OfType<T>().ToArray();
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift, RightControl, LeftControl,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3
	}
}
