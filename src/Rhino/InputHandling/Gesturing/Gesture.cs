/*
 * Base behaviour that runs the subclass's HandleGesture every frame and shares touch and position
 * fields.
 */
using UnityEngine;

namespace Rhino.InputHandling.Gesturing {
	public abstract class Gesture : MonoBehaviour {
		protected Touch touch;
		protected Vector2 startPos;
		protected Vector2 endPos;

		protected virtual void Update() {
			HandleGesture();
		}

		protected abstract void HandleGesture();
	}
}
