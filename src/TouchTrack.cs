/*
 * Polls input each frame and raises press, position and release events for a first and a second
 * pointer. In the editor the left mouse button acts as the first finger and the right button as
 * the second; built players read the first two touches. Update skips polling while Time.timeScale
 * is 0, so the events pause with the game.
 */
using UnityEngine;

public class TouchTrack : MonoBehaviour
{
	public event System.Action<Vector3> FirstTouchPressed;

	public event System.Action<Vector3> FingerOnePosition;

	public event System.Action FirstTouchReleased;

	public event System.Action<Vector3> SecondTouchPressed;

	public event System.Action SecondTouchReleased;

	/// <summary>
	/// True once the current left-button press has sent FirstTouchPressed; it is set only when that
	/// event has a subscriber.
	/// </summary>
	private bool gotInitialPoint;

	private System.Action GetInput;

	private bool isDown;

	private void Awake()
	{
		if (Application.isEditor)
		{
			GetInput = GetMouse;
		}
		else
		{
			GetInput = GetTouches;
		}
	}

	private void Update()
	{
		if (Time.timeScale > 0)
		{
			GetInput();
		}
	}

	private void GetTouches()
	{
		GetFirstTouch();
		GetSecondTouch();
	}

	private void GetSecondTouch()
	{
		var touches = Input.touches;

		if (touches == null || touches.Length < 2)
		{
			return;
		}

		Touch touch = touches[1];

		if (touch.phase == TouchPhase.Began)
		{
			if (SecondTouchPressed != null)
			{
				SecondTouchPressed(touch.position);
			}
		}
		else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
		{
			if (SecondTouchReleased != null)
			{
				SecondTouchReleased();
			}
		}
	}

	private void GetFirstTouch()
	{
		var touches = Input.touches;
		if (touches == null || touches.Length < 1)
		{
			return;
		}

		Touch touch = touches[0];
		
		if (touch.phase == TouchPhase.Began)
		{
			if (FirstTouchPressed != null)
			{
				FirstTouchPressed(touch.position);
			}
		}
		else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
		{
			if (FirstTouchReleased != null)
			{
				FirstTouchReleased();
			}
		}
		else
		{
			// Both the Moved and Stationary phases stream the first touch's position.
			if (FingerOnePosition != null)
			{
				FingerOnePosition(touch.position);
			}
		}
	}

	private void GetMouse()
	{
		if (Input.GetMouseButton(0))
		{
			if (FirstTouchPressed != null && !gotInitialPoint)
			{
				FirstTouchPressed(Input.mousePosition);
				gotInitialPoint = true;
			}

			else if (FingerOnePosition != null)
			{
				FingerOnePosition(Input.mousePosition);
			}

			// The right button is tracked only while the left button is held, so a right click
			// alone raises nothing.
			GetSecondClick();
		}

		else if (Input.GetMouseButtonUp(0))
		{
			// GetMouseButton(0) is false on the release frame, so this branch runs once per
			// release.
			gotInitialPoint = false;

			if (FirstTouchReleased != null)
			{
				FirstTouchReleased();
			}
		}
	}

	private void GetSecondClick()
	{
		if (Input.GetMouseButtonDown(1))
		{
			isDown = true;
			if (SecondTouchPressed != null)
			{
				SecondTouchPressed(Input.mousePosition);
			}
		}

		else if (isDown && Input.GetMouseButtonUp(1))
		{
			isDown = false;
			if (SecondTouchReleased != null)
			{
				SecondTouchReleased();
			}
		}
	}
}
