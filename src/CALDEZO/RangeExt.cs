/*
 * Extension helpers for Range: an inclusive containment test, a translated copy, and a random pick
 * between the bounds.
 */
using UnityEngine;

namespace CALDEZO {
	public static class RangeExt {
		public static bool IsInRange(this Range r, float amount) {
			// Both ends are inclusive: in Range(2, 5), both 2 and 5 pass.
			return amount >= r.Min && amount <= r.Max;
		}

		public static Range Shift(this Range r, float amount) {
			return new Range(r.Min + amount, r.Max + amount);
		}

		public static float Random(this Range r) {
			return UnityEngine.Random.Range(r.Min, r.Max);
		}
	}
}
