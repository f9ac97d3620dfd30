/*
 * Reports a swipe when a touch or a left-button drag ends farther than minimumSwipeDistance from
 * its start on either axis. Awake chooses mouse handling on desktop devices and touch handling
 * elsewhere. HandleGesture runs the chosen handler, which records the start and end positions and
 * calls HandleSwipeEnd on release.
 */
using UnityEngine;

namespace Rhino.InputHandling.Gesturing
{
	public class SwipeGesture : Gesture
	{
		[SerializeField]
		private float minimumSwipeDistance = 10f;

		/// <summary>
		/// Set once the left button has been held for a frame and never cleared, so every later
		/// release reaches HandleSwipeEnd.
		/// </summary>
		private bool wasHeldDown;

		private System.Action input;

		public event System.EventHandler<SwipeGestureArgs> SwipeReceived;

		private void Awake()
		{
			if (SystemInfo.deviceType == DeviceType.Desktop)
			{
				input = MouseInput;
			}
			else
			{
				input = TouchInput;
			}
		}

		protected override void HandleGesture()
		{
			input();
		}

		private void TouchInput()
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				touch = Input.GetTouch(i);
				
				if (touch.phase == TouchPhase.Began)
				{
					startPos = touch.position;
				}

				if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Ended)
				{
					endPos = touch.position;
				}

				if (touch.phase == TouchPhase.Ended)
				{
					HandleSwipeEnd();
				}
			}
		}

		private void HandleSwipeEnd()
		{
			float x = Mathf.Abs(endPos.x - startPos.x);
			float y = Mathf.Abs(endPos.y - startPos.y);

			// Each axis is tested on its own: with a minimum of 10, a move of (8, 8) is not a
			// swipe even though its length is about 11.3.
			if (y > minimumSwipeDistance || x > minimumSwipeDistance)
			{
				SwipeGestureArgs e = new SwipeGestureArgs(startPos, endPos);

				if (SwipeReceived != null)
				{
					SwipeReceived(this, e);
				}
			}
		}

		private void MouseInput()
		{
			if (Input.GetMouseButtonDown(0))
			{
				startPos = Input.mousePosition;
			}

			if (Input.GetMouseButton(0))
			{
				wasHeldDown = true;
				endPos = Input.mousePosition;
			}

			if (Input.GetMouseButtonUp(0) && wasHeldDown)
			{
				HandleSwipeEnd();
			}
		}
	}

	public class SwipeGestureArgs : System.EventArgs
	{
		public Vector2 startPos;
		public Vector2 endPos;
		public Vector2 direction;
		public float distance;

		public SwipeGestureArgs(Vector2 startPos, Vector2 endPos)
		{
			this.startPos = startPos;
			this.endPos = endPos;

			// With a non-negative minimum, HandleSwipeEnd only builds these args when distance is
			// positive, so the division is defined. direction is a unit vector pointing from
			// endPos back toward startPos.
			distance = Vector2.Distance(startPos, endPos);
			direction = (startPos - endPos) / distance;
		}
	}
}
