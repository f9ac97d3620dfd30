// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour, the EventSystem (current, UI raycasts at a screen
// position, pointer-over checks), PointerEventData, RaycastResult and the pointer handler interfaces.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }

	public class PointerEventData
	{
		public PointerEventData(EventSystem eventSystem) { }
		public Vector2 position { get; set; }
	}

	// The code only counts the results.
	public struct RaycastResult { }

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();

		public static EventSystem current
		{
			get { systems.RemoveAll(s => s == null); return systems.FirstOrDefault(); }
		}

		protected override void OnEnable() => systems.Add(this);
		protected override void OnDisable() => systems.Remove(this);

		// Graphics under the point, front-most (drawn last) first: active and enabled, their rect containing the point;
		// the UI is taken as a screen-space overlay canvas.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			var drawn = EngineDriver.SceneObjects().Where(g => g.transform.parent == null).SelectMany(g => g.Hierarchy());
			foreach (var graphic in drawn.SelectMany(g => g.GetComponents<UI.Graphic>()).Reverse())
				if (graphic.isActiveAndEnabled && RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, eventData.position, null))
					raycastResults.Add(new RaycastResult());
		}

		public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
		public bool IsPointerOverGameObject(int pointerId)
		{
			var position = (Vector2)Input.mousePosition;
			foreach (var t in Input.touches) if (t.fingerId == pointerId) position = t.position;
			var results = new List<RaycastResult>();
			RaycastAll(new PointerEventData(this) { position = position }, results);
			return results.Count > 0;
		}
	}
}
