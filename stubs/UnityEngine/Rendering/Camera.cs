// Stand-in for Unity's Camera, Light and RenderSettings: the values the code reads and sets; nothing is rendered.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
		public float fieldOfView { get; set; } = 60f;
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		public float aspect => (float)pixelWidth / pixelHeight;
	}

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public static class RenderSettings
	{
		static RenderSettings() { EngineDriver.OnReset += Defaults; Defaults(); }
		static void Defaults()
		{
			ambientSkyColor = new Color(0.212f, 0.227f, 0.259f);
			ambientEquatorColor = new Color(0.114f, 0.125f, 0.133f);
			ambientGroundColor = new Color(0.047f, 0.043f, 0.035f);
			fogColor = new Color(0.5f, 0.5f, 0.5f);
			fogDensity = 0.01f;
		}
		public static Color ambientSkyColor { get; set; }
		public static Color ambientEquatorColor { get; set; }
		public static Color ambientGroundColor { get; set; }
		public static Color fogColor { get; set; }
		public static float fogDensity { get; set; }
	}
}
