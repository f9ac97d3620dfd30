/*
 * Turns its object by Speed degrees about Angle every frame, so the spin speed follows the frame
 * rate.
 */
using UnityEngine;

namespace jalteren.WaterShaderPack
{
	public class Rotate : MonoBehaviour
	{
		public float Speed = 0.1f;
		public Vector3 Angle = Vector3.up;

		void Update()
		{
			transform.Rotate(Angle,Speed);
		}
	}
}
