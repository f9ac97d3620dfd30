using System;
using UnityEngine;

namespace Rhino.InputHandling.Gesturing {
	/// <summary>
	/// A Drag event handler
	/// </summary>
	public class DragGesture : Gesture {
		[SerializeField]
		private float minimumDragDistance = 10f;

		private bool wasPressed = false;

		public event Action<DragGestureArgs> DragStarted;
		public event Action<Vector2> DragEnded;

		private Action input;
		private DragGestureArgs args;


		void Awake() {
			// Desktop devices read the mouse, and every other device type reads touches.
			bool isDesktop = SystemInfo.deviceType == DeviceType.Desktop;

			if (isDesktop) {
				input = MouseInput;
			} else {
				input = TouchInput;
			}
		}

		protected override void HandleGesture() {
			if (input == null) {
				// If Awake has not run yet, the handler is picked now and this frame's input is
				// skipped.
				Awake();
				return;
			} else {
				input();
			}
		}

		void TouchInput() {
			for (int i = 0; i < Input.touchCount; i++) {
				// All touches share one startPos, so each Began overwrites the start of any drag
				// already in progress.
				touch = Input.GetTouch(i);

				if (touch.phase == TouchPhase.Began) {
					startPos = touch.position;
				}

				if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved) {
					ProcessDrag(touch.position);
				}

				if (touch.phase == TouchPhase.Ended) {
					ProcessDragEnd(touch.position);
				}
			}
		}

		void MouseInput() {
			if (Input.GetMouseButtonDown(0)) {
				startPos = Input.mousePosition;
				wasPressed = true;
			}

			// While the button is held, ProcessDrag runs every frame, so DragStarted repeats every
			// frame once the threshold is passed.
			if (wasPressed) {
				ProcessDrag(Input.mousePosition);
			}

			if (Input.GetMouseButtonUp(0) && wasPressed == true) {
				wasPressed = false;
				ProcessDragEnd(Input.mousePosition);
			}
		}


		/// <summary>
		/// Call this to process user activity. If this is called, we are now checking for user swipe, and thus
		/// when called, will continuously check for swiping direction until finger is lifted.
		/// </summary>
		void ProcessDrag(Vector2 endPos) {
			float xDif = Mathf.Abs(endPos.x - startPos.x);
			float yDif = Mathf.Abs(endPos.y - startPos.y);

			// The threshold is checked per axis, not by Euclidean distance. An offset of (8, 8) is
			// about 11.3 away but still fails the default of 10.
			if (yDif >= minimumDragDistance || xDif >= minimumDragDistance) {
				if (args == null) {
					args = new DragGestureArgs();
				}
				// One args instance is reused until a drag ends, so a handler that wants to keep
				// earlier values must copy them.
				args.SetPositions(startPos, endPos);
				if (DragStarted != null) {
					DragStarted(args);
				}
			}
		}

		/// <summary>
		/// Call this to process the end of the drag.
		/// </summary>
		void ProcessDragEnd(Vector2 endPos) {
			float xDif = Mathf.Abs(endPos.x - startPos.x);
			float yDif = Mathf.Abs(endPos.y - startPos.y);
			// A release inside the threshold raises nothing and leaves args in place.
			if (yDif >= minimumDragDistance || xDif >= minimumDragDistance) {
				if (DragEnded != null) {
					DragEnded(endPos);
				}
				args = null;
			}
		}
	}

	/// <summary>
	/// A data holder for a Drag event
	/// </summary>
	public class DragGestureArgs : EventArgs {
		public Vector2 directionFromStartPosition;
		public float distance;
		public Vector2 startPosition;
		public Vector2 endPosition;

		public void SetPositions(Vector2 startPos, Vector2 endPos) {
			endPosition = endPos;
			distance = Vector2.Distance(startPos, endPos);
			// Direction points from end back to start and has unit length. Start (0,0) and end
			// (30,40) give distance 50 and direction (-0.6,-0.8). A zero distance would divide by
			// zero, but this is only called once an axis has moved minimumDragDistance.
			directionFromStartPosition = (startPos - endPos) / distance;
			startPosition = startPos;
		}
	}
}
