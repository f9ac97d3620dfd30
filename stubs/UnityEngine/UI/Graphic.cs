// Stand-in for Unity's UI graphics: Graphic, Image, Text, plus CanvasGroup and RectTransformUtility (UnityEngine).
// Nothing is drawn; the state the code sets is kept.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
		// A Graphic requires a RectTransform: a plain Transform is turned into one, as the editor does on adding it.
		public RectTransform rectTransform => transform as RectTransform ?? (RectTransform)gameObject.AddComponent(typeof(RectTransform));
	}

	public class Image : Graphic
	{
		float fill = 1f;
		public Sprite sprite { get; set; }
		public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}
}

namespace UnityEngine
{
	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}

	public static class RectTransformUtility
	{
		// Screen pixels are taken as the canvas's world units (a screen-space overlay canvas): the point is dropped
		// along the view axis onto the rect's plane. The camera is not modelled.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			var normal = rect.rotation * Vector3.forward;
			if (Mathf.Abs(normal.z) < 1e-6f) return false;
			var p = rect.position;
			var z = p.z - (normal.x * (screenPoint.x - p.x) + normal.y * (screenPoint.y - p.y)) / normal.z;
			localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, z));
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
			=> ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);
	}
}
