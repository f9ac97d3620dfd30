/*
 * Serializable float interval whose bounds are set only through the constructor and read through
 * properties.
 */
using UnityEngine;

namespace CALDEZO {
	[System.Serializable]
	public struct Range {
		[SerializeField] private float min;
		[SerializeField] private float max;

		public Range(float min, float max) {
			this.min = min;
			this.max = max;
		}

		public float Min {
			get {
				return min;
			}
		}

		public float Max {
			get {
				return max;
			}
		}

		/// <summary>
		/// Width of the interval, e.g. Range(2, 5) gives 3; nothing orders the bounds, so swapped
		/// bounds give a negative width.
		/// </summary>
		public float Volume {
			get {
				return max - min;
			}
		}
	}
}
