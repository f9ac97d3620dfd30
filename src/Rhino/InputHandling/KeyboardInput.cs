/*
 * Turns four configured keys into a direction vector each frame and passes it to
 * RegisteredActions.
 */
using System;
using CALDEZO;
using UnityEngine;

namespace Rhino.InputHandling {
	public class KeyboardInput : MonoBehaviour {

		[SerializeField]
		private KeyCode upKey, downKey, leftKey, rightKey;

		public Action<Vector2> RegisteredActions;

		private Vector2 result;

		private void Update() {
			var previousValue = result.magnitude;
			result = Vector2.zero;

			result.y += Input.GetKey(upKey) ? 1 : 0;
			result.y += Input.GetKey(downKey) ? -1 : 0;
			// Right adds -1 and left adds +1 on x; pressing opposite keys together cancels to 0.
			result.x += Input.GetKey(rightKey) ? -1 : 0;
			result.x += Input.GetKey(leftKey) ? 1 : 0;
			var magnitude = result.magnitude;
			// Sends while any key is held, and once more on the first frame after all keys are
			// released, carrying zero.
			if(magnitude != 0f || previousValue != 0f) {
				if(RegisteredActions != null) {
					RegisteredActions(result);
				}
			}
		}

	}
}
