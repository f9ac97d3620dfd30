/*
 * Tagged unions of two to five cases. Each constructor stores its value in one slot and sets tag
 * to that slot's index. Match then calls only the function that belongs to that tag. A
 * default-constructed union has tag 0 and a default first item, so Match treats it as the first
 * case.
 */
using System;

namespace CALDEZO {
	public struct Union<TA, TB> {
		readonly TA item1;
		readonly TB item2;
		/// <summary>
		/// The index of the slot that holds the value: 0 for item1, 1 for item2.
		/// </summary>
		readonly int tag;

		/// <summary>
		/// Calling this() zero-initializes every slot first, so the slot that is not set keeps its
		/// default.
		/// </summary>
		public Union(TA item) : this() {
			item1 = item;
			tag = 0;
		}

		public Union(TB item) : this() {
			item2 = item;
			tag = 1;
		}

		/// <summary>
		/// Each function defaults to null. Only the one for the held case must be passed; leaving
		/// it out makes the call fail with a NullReferenceException.
		/// </summary>
		public T Match<T>(Func<TA, T> fa = null, Func<TB, T> fb = null) {
			switch (tag) {
				case 0:
					return fa(item1);
				case 1:
					return fb(item2);
				default:
					// Reached only when tag holds a value that no constructor sets.
					throw new Exception("Unrecognized tag value: " + tag);
			}
		}
	}

	/// <summary>
	/// Same scheme with three cases; tag 2 selects item3 and fc.
	/// </summary>
	public struct Union<TA, TB, TC> {
		readonly TA item1;
		readonly TB item2;
		readonly TC item3;
		readonly int tag;

		public Union(TA item) : this() {
			item1 = item;
			tag = 0;
		}

		public Union(TB item) : this() {
			item2 = item;
			tag = 1;
		}

		public Union(TC item) : this() {
			item3 = item;
			tag = 2;
		}

		public T Match<T>(Func<TA, T> fa = null, Func<TB, T> fb = null, Func<TC, T> fc = null) {
			switch (tag) {
				case 0:
					return fa(item1);
				case 1:
					return fb(item2);
				case 2:
					return fc(item3);
				default:
					throw new Exception("Unrecognized tag value: " + tag);
			}
		}
	}

	/// <summary>
	/// Same scheme with four cases; tag 3 selects item4 and fd.
	/// </summary>
	public struct Union<TA, TB, TC, TD> {
		readonly TA item1;
		readonly TB item2;
		readonly TC item3;
		readonly TD item4;
		readonly int tag;

		public Union(TA item) : this() {
			item1 = item;
			tag = 0;
		}

		public Union(TB item) : this() {
			item2 = item;
			tag = 1;
		}

		public Union(TC item) : this() {
			item3 = item;
			tag = 2;
		}

		public Union(TD item) : this() {
			item4 = item;
			tag = 3;
		}

		public T Match<T>(Func<TA, T> fa = null, Func<TB, T> fb = null, Func<TC, T> fc = null, Func<TD, T> fd = null) {
			switch (tag) {
				case 0:
					return fa(item1);
				case 1:
					return fb(item2);
				case 2:
					return fc(item3);
				case 3:
					return fd(item4);
				default:
					throw new Exception("Unrecognized tag value: " + tag);
			}
		}
	}

	/// <summary>
	/// Same scheme with five cases; tag 4 selects item5 and fe.
	/// </summary>
	public struct Union<TA, TB, TC, TD, TE> {
		readonly TA item1;
		readonly TB item2;
		readonly TC item3;
		readonly TD item4;
		readonly TE item5;
		readonly int tag;

		public Union(TA item) : this() {
			item1 = item;
			tag = 0;
		}

		public Union(TB item) : this() {
			item2 = item;
			tag = 1;
		}

		public Union(TC item) : this() {
			item3 = item;
			tag = 2;
		}

		public Union(TD item) : this() {
			item4 = item;
			tag = 3;
		}

		public Union(TE item) : this() {
			item5 = item;
			tag = 4;
		}

		public T Match<T>(Func<TA, T> fa = null, Func<TB, T> fb = null, Func<TC, T> fc = null, Func<TD, T> fd = null, Func<TE, T> fe = null) {
			switch (tag) {
				case 0:
					return fa(item1);
				case 1:
					return fb(item2);
				case 2:
					return fc(item3);
				case 3:
					return fd(item4);
				case 4:
					return fe(item5);
				default:
					throw new Exception("Unrecognized tag value: " + tag);
			}
		}
	}
}
