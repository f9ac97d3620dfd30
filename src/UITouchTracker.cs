/*
 * Relays the Unity EventSystem pointer-down, drag and pointer-up callbacks this UI object receives
 * as screen-position events; each callback does nothing when it has no subscribers.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class UITouchTracker : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
	public event Action<Vector2> TouchDown;

	public event Action<Vector2> TouchPosition;

	public event Action<Vector2> TouchUp;

	public void OnDrag(PointerEventData eventData)
	{
		if (TouchPosition == null)
		{
			return;
		}

		TouchPosition(eventData.position);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (TouchDown == null)
		{
			return;
		}

		TouchDown(eventData.position);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (TouchUp == null)
		{
			return;
		}

		TouchUp(eventData.position);
	}
}
