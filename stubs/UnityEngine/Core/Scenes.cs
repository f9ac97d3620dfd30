// Stand-in for Unity's SceneManager and Resources: scenes are builders the host registers by name and build index,
// resources are assets the host registers by path.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		static int nextHandle = 1;
		internal static readonly Scene DontDestroy = new Scene("DontDestroyOnLoad");
		public string name { get; }
		public int handle { get; }
		internal Scene(string name) { this.name = name; handle = nextHandle++; }
		public GameObject[] GetRootGameObjects()
		{
			var h = handle;
			return EngineDriver.SceneObjects().Where(g => g.transform.parent == null && g.scene.handle == h).ToArray();
		}
	}

	public static class SceneManager
	{
		internal static Scene activeScene = new Scene("Boot");
		public static Scene GetActiveScene() => activeScene;
		public static void LoadScene(string sceneName) => EngineDriver.pendingScene = sceneName;
		public static void LoadScene(int sceneBuildIndex)
			=> LoadScene(EngineDriver.scenes.FirstOrDefault(s => s.Value.index == sceneBuildIndex).Key ?? ("#" + sceneBuildIndex));
		/// <summary>
		/// Any object's scene is set here, child or not; Unity accepts only root objects and throws
		/// for others.
		/// </summary>
		public static void MoveGameObjectToScene(GameObject go, Scene scene) => go.sceneRef = scene;
		internal static void ResetScenes() => activeScene = new Scene("Boot");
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
		/// <summary>
		/// The body is empty, unlike Unity, which frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
	}

	public enum KeyCode { Escape = 27, A = 97, D = 100, S = 115, W = 119, Mouse0 = 323 }
}
