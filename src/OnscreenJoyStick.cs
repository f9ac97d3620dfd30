/*
 * Moves an on-screen joystick knob in response to a UITouchTracker's pointer events and to raw
 * mouse and touch polling in Update. It republishes the knob's offset as a direction plus a 0-to-1
 * strength through JoyStickMoved. Each press raises Tap, and a press less than 0.35 seconds after
 * the previous one also raises DoubleTapped. Releases recenter the knob and raise ReleaseTap. USB
 * controller input skips the knob and goes straight to ProcessDirectionalInput.
 */
using System;
using System.Collections.Generic;
using CALDEZO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OnscreenJoyStick : MonoBehaviour
{
	[SerializeField]
	private UITouchTracker touchTracker;

	[SerializeField]
	private USBControllerTracker controllerTracker;

	public GameObject ParentPanel { get { return parentPanel; } }

	[SerializeField]
	private GameObject parentPanel;

	[SerializeField]
	private Image Knob;

	[SerializeField]
	private RectTransform rectTrans;

	[SerializeField]
	private bool movable;

	[SerializeField]
	private bool invisible;

	/// <summary>
	/// Largest knob offset, in units of the rect's size; drag strength is measured against it.
	/// </summary>
	[SerializeField]
	private float maxMagnitude = 0.4f;

	public event Action<Vector2, float> JoyStickMoved;

	public event Action<Vector2> Tap;

	public event Action ReleaseTap;

	public Action DoubleTapped;

	public event Action OnJoyStickHidden;

	private Vector2 center;

	private float lastTapTime;

	private Vector2 tapLocation;

	private void Awake()
	{
		if (invisible)
		{
			// Hides the joystick by making every child Image fully transparent, while it stays
			// active and keeps receiving input.
			GetComponentsInChildren<Image>().ForEachDo(img => { img.color = new Color(0, 0, 0, 0); });
		}

		touchTracker.TouchPosition += OnDrag;
		touchTracker.TouchUp += OnPointerUp;
		touchTracker.TouchDown += OnPointerDown;
		controllerTracker.directionalInput += ProcessDirectionalInput;
	}

	public void OnDrag(Vector2 pos)
	{
		Vector2 anchorPoint = Vector2.zero;

		Camera c = new Camera();

		if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTrans, pos, c, out anchorPoint))
		{
			// Turns the local point into fractions of the rect's size, so the clamp below does not
			// depend on the panel's pixel size.
			anchorPoint.x = anchorPoint.x / rectTrans.sizeDelta.x;
			anchorPoint.y = anchorPoint.y / rectTrans.sizeDelta.y;
		}

		var result = anchorPoint.ToVector3XZ();

		// Lengths beyond maxMagnitude are replaced by result.Normalized() times maxMagnitude. The
		// reported strength is the length over maxMagnitude, e.g. a length of 0.2 with the default
		// 0.4 gives 0.5.
		if (result.magnitude > maxMagnitude)
		{
			result = result.Normalized() * maxMagnitude;
		}

		Knob.rectTransform.anchoredPosition = new Vector3(result.x * rectTrans.sizeDelta.x, result.z * rectTrans.sizeDelta.y);
		
		// A drag within 15 pixels of the press point still moves the knob but sends no direction,
		// so small jitter around a press reports nothing.
		if (Vector2.Distance(tapLocation, pos) < 15f)
		{
			return;
		}

		ProcessDirectionalInput(anchorPoint.ToVector3XY().Normalized(), result.magnitude / maxMagnitude);
	}


	private void Update()
	{
		if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
		{
			// With no touches, the mouse press is read as a touch that begins at the pointer.
			Touch currentTouch = Input.touchCount > 0 ? Input.GetTouch(0) : new Touch { position = Input.mousePosition, phase = TouchPhase.Began };

			// Presses over UI are left to the UI; any other press moves the joystick object to the
			// press point before dragging starts.
			if (!IsPointerOverUIObject() && (currentTouch.phase == TouchPhase.Began))
			{
				OnPointerDown(currentTouch.position);
				transform.position = currentTouch.position;
			}
		}
		
		if (Input.GetMouseButton(0) && !IsPointerOverUIObject())
		{
			OnDrag(Input.mousePosition);
		}

		if (Input.GetMouseButtonUp(0))
		{
			OnPointerUp(Input.mousePosition);
		}
	}

	public void ProcessDirectionalInput(Vector2 direction, float percent)
	{
		if (JoyStickMoved == null)
		{
			return;
		}
		
		JoyStickMoved(direction, percent);
	}

	private void OnPointerUp(Vector2 touchPos)
	{
		// With tapLocation cleared, later drags are measured from the origin until the next press.
		tapLocation = Vector2.zero;
		Knob.rectTransform.position = rectTrans.position;
		if (ReleaseTap == null)
		{
			return;
		}

		ReleaseTap();
	}

	private void OnPointerDown(Vector2 touchPos)
	{
		tapLocation = touchPos;

		// Uses a strict 0.35-second window. lastTapTime updates on every press, so three quick
		// presses fire DoubleTapped twice.
		if (Time.time - lastTapTime < 0.35f)
		{
			if (DoubleTapped != null)
			{
				DoubleTapped();
			}
		}
		lastTapTime = Time.time;

		if (Tap == null)
		{
			return;
		}

		Tap(tapLocation);
	}
	
	private bool IsPointerOverUIObject()
	{
		PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);

		eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

		List<RaycastResult> results = new List<RaycastResult>();

		// With no EventSystem, nothing counts as being over UI.
		if (EventSystem.current == null)
		{
			return false;
		}

		EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

		return results.Count > 0;
	}

	private void TapScreen(PointerEventData eventData)
	{
		TapInput(eventData);
	}

	public void TapInput(PointerEventData eventData)
	{
		if (Tap == null)
		{
			return;
		}

		Tap(eventData.position);
	}
}
