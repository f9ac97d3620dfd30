/*
 * Raises TouchReceived with the screen position when the first touch goes down, or the left mouse
 * button on desktop; Awake chooses which source HandleGesture polls.
 */
using UnityEngine;

namespace Rhino.InputHandling.Gesturing
{
	public class TouchGesture : Gesture
	{
		private System.Action input;

		public event System.Action<Vector2> TouchReceived;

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
			if (Input.touchCount <= 0)
			{
				return;
			}

			// Only the first touch is checked, so later fingers never raise the event.
			if (Input.touches[0].phase == TouchPhase.Began)
			{
				TouchReceived(new Vector2(Input.touches[0].position.x, Input.touches[0].position.y));
			}
		}

		private void MouseInput()
		{
			if (Input.GetMouseButtonDown(0))
			{
				TouchReceived(Input.mousePosition);
			}
		}
	}
}
