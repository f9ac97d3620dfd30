/*
 * Detects taps from touches or the left mouse button and raises TapReceived with a screen position
 * and a finger id, which is -1 for the mouse. Awake chooses mouse handling on desktop devices and
 * touch handling elsewhere, and HandleGesture runs the chosen one. With IsTouch set, a press fires
 * at once and its release raises TapEnded. Without it, a touch must end close to where it began
 * and, optionally, within a time limit. minTimeBetweenTouches throttles TapReceived through
 * nextFire, and DenyTouchOverGUI drops presses that land on UI.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rhino.InputHandling.Gesturing
{
	public class TapGesture : Gesture
	{
		[Tooltip("Leave at 0 for no tap distance check. Default: 10")]
		[SerializeField]
		private float maxTapDistance = 10f;

		[Tooltip("Leave at 0 for no tap time check. Default: 0")]
		[SerializeField]
		private float maxTapTime = 0f;

		[Tooltip("Fire on immediate touch")]
		[SerializeField]
		private bool IsTouch;

		[Tooltip("Leave at 0 for no time between touches.")]
		[SerializeField]
		private float minTimeBetweenTouches = 0f;

		[Tooltip("Deny touch over gui objects")]
		[SerializeField]
		private bool DenyTouchOverGUI;

		/// <summary>
		/// Earliest Time.time at which TapReceived may fire again when a cooldown is set.
		/// </summary>
		private float nextFire;

		/// <summary>
		/// Remaining time allowed for the current touch, counted down only while the touch is
		/// stationary.
		/// </summary>
		private float timeLeft;

		private System.Action input;

		public event System.Action<Vector2, int> TapReceived;

		public event System.Action<Vector2, int> TapEnded;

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
			if (IsTouch)
			{
				ProcessTouch();
			}
			else
			{
				ProcessTap();
			}
		}
		
		/// <summary>
		/// Handles only the first touch. Its Began phase raises TapReceived after the GUI and
		/// cooldown checks, and its Ended phase raises TapEnded whether or not the press fired.
		/// </summary>
		private void ProcessTouch()
		{
			if (Input.touchCount <= 0)
			{
				return;
			}
				
			touch = Input.GetTouch(0);

			if (touch.phase == TouchPhase.Began)
			{
				if (DenyTouchOverGUI)
				{
					if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
					{
						return;
					}
				}

				// Uses >= here, while the tap and mouse paths use >, so a press landing exactly on
				// nextFire fires only in this path.
				if (Time.time >= nextFire)
				{
					if (TapReceived != null)
					{
						TapReceived(new Vector2(touch.position.x, touch.position.y), touch.fingerId);
					}

					nextFire = Time.time + minTimeBetweenTouches;
				}
			}

			if (touch.phase == TouchPhase.Ended)
			{
				if (TapEnded != null)
				{
					TapEnded(new Vector2(touch.position.x, touch.position.y), touch.fingerId);
				}
			}
		}

		private void ProcessTap()
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				touch = Input.GetTouch(i);

				if (touch.phase == TouchPhase.Began)
				{
					if (DenyTouchOverGUI)
					{
						if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
						{
							// Returning also leaves the loop, so any later touches are skipped for
							// this frame.
							return;
						}
					}
					
					startPos = touch.position;

					if (maxTapTime > 0f)
					{
						timeLeft = maxTapTime;
					}
				}

				else if (touch.phase == TouchPhase.Stationary)
				{
					if (DenyTouchOverGUI)
					{
						if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
						{
							return;
						}
					}

					if (maxTapTime > 0f)
					{
						// Frames in which the touch moves do not count down, so time spent sliding
						// is not charged against maxTapTime.
						timeLeft -= Time.deltaTime;

						if (timeLeft < 0f)
						{
							timeLeft = 0f;
						}
					}
				}

				else if (touch.phase == TouchPhase.Ended)
				{
					endPos = touch.position;

					float deltaX = Mathf.Abs(endPos.x - startPos.x);
					float deltaY = Mathf.Abs(endPos.y - startPos.y);

					// Both axes must stay under the limit: with 10, a start of (100,100) and an
					// end of (105,112) fails on y. Because && binds tighter than ||, a limit of 0
					// skips the check.
					bool isWithinTapDistance = maxTapDistance == 0f || deltaY < maxTapDistance && deltaX < maxTapDistance;

					if (isWithinTapDistance && (maxTapTime == 0f || timeLeft > 0f))
					{
						if (minTimeBetweenTouches == 0f)
						{
							if (TapReceived != null)
							{
								// The reported position is where the touch began, not where it
								// ended.
								TapReceived(startPos, touch.fingerId);
							}
						}
						else if (Time.time > nextFire)
						{
							if (TapReceived != null)
							{
								TapReceived(startPos, touch.fingerId);
							}

							nextFire = Time.time + minTimeBetweenTouches;
						}
					}
				}
			}
		}
		
		private void MouseInput()
		{
			// With IsTouch, the press frame fires; otherwise the release frame counts as the tap,
			// with no distance or time check for the mouse.
			if (IsTouch ? Input.GetMouseButtonDown(0) : Input.GetMouseButtonUp(0))
			{
				// If the System doesn't read events, ignore it
				if (DenyTouchOverGUI && EventSystem.current != null)
				{
					if (EventSystem.current.IsPointerOverGameObject())
					{
						return;
					}
				}

				if (minTimeBetweenTouches == 0f)
				{
					if (TapReceived != null)
					{
						TapReceived(Input.mousePosition, -1);
					}
				}
				else if (Time.time > nextFire)
				{
					if (TapReceived != null)
					{
						TapReceived(Input.mousePosition, -1);
					}

					nextFire = Time.time + minTimeBetweenTouches;
				}
			}

			if (IsTouch && Input.GetMouseButtonUp(0))
			{
				if (TapEnded != null)
				{
					TapEnded(Input.mousePosition, -1);
				}
			}
		}
	}
}
