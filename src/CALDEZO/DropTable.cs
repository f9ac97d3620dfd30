using System;
using System.Linq;
using UnityEngine;

namespace CALDEZO {
	/// <summary>
	/// Collection of item drops and their drop chances
	/// </summary>
	[Serializable]
	public class DropTable<T> {
		[SerializeField]
		private DropChance[] dropChances;

		private float totalRange;
		private DropChance[] ranges;

		// Built on first use: the serialized weights are filled in after construction.
		void BuildRanges() {
			// With no entries, ranges stays null and totalRange stays zero.
			if ((dropChances == null) || (dropChances.Length == 0)) {
				Debug.LogWarning("What the hell am I supposed to do with no weights?");
				return;
			}

			// ranges holds where each entry starts, and the first entry starts at zero. For
			// example, weights 2, 3 and 5 give 0, 2 and 5, out of a total of 10.
			ranges = new DropChance[dropChances.Length];
			ranges[0] = new DropChance() {
				id = dropChances[0].id,
				weight = 0,
			};

			for (int i = 1; i < dropChances.Length; i++) {
				ranges[i] = new DropChance() {
					id = dropChances[i].id,
					weight = dropChances[i-1].weight + ranges[i-1].weight,
				};
			}

			totalRange = dropChances.Sum(dc => dc.weight);
		}

		public T GetRandom() {
			if (ranges == null) BuildRanges();
			// Random.value is in [0, 1], so roll lies in [0, totalRange]; the last start at or
			// below it wins.
			var roll = UnityEngine.Random.value * totalRange;
			foreach (var range in ranges.Reverse()) {
				if (roll >= range.weight) {
					return range.id;
				}
			}

			return this.dropChances[this.dropChances.Length - 1].id;
		}

		[Serializable]
		struct DropChance {
			public T id;
			public float weight;
		}
	}
}
