/*
 * While a joystick is connected, sends the Horizontal/Vertical axis pair as a unit direction plus
 * its length whenever the pair changes, and reports Fire1 presses.
 */
using System;
using UnityEngine;

public class USBControllerTracker : MonoBehaviour
{
	public Action<Vector2, float> directionalInput;
	public Action button1Press;

	public Vector2 lastInputSent;

	private void Update()
	{
		if (Input.GetJoystickNames().Length > 0)
		{
			Vector2 directionalVector = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
			// For example, axes of (0.6, 0.8) send direction (0.6, 0.8) with strength 1; an
			// unchanged value is not sent again.
			if (lastInputSent != directionalVector)
			{
				lastInputSent = directionalVector;
				if (directionalInput != null)
				{
					directionalInput(directionalVector.normalized, directionalVector.magnitude);
				}
			}

			if (Input.GetButtonDown("Fire1"))
			{
				if (button1Press != null)
				{
					button1Press();
				}
			}
		}
	}
}
