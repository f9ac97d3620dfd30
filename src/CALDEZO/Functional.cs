using System;
using UniRx;

namespace CALDEZO {
	/// <summary>
	/// Constructors for Option and the currying helpers the extensions build on.
	/// </summary>
	public static partial class Functional {
		public static Option.None None => Option.None.Default;

		/// <summary>
		/// Typed as Option&lt;T&gt; so it meets None in a conditional; a null value throws.
		/// </summary>
		public static Option<T> Some<T>(T value) => new Option.Some<T>(value);

		public static Unit unit => Unit.Default;

		public static Func<T1, Func<T2, R>> Curry<T1, T2, R>(this Func<T1, T2, R> func) => t1 => t2 => func(t1, t2);

		public static Func<T1, Func<T2, T3, R>> CurryFirst<T1, T2, T3, R>(this Func<T1, T2, T3, R> func) => t1 => (t2, t3) => func(t1, t2, t3);

		/// <summary>
		/// Runs the action on the value and hands the value on.
		/// </summary>
		public static T Pipe<T>(this T @this, Action<T> action) {
			action(@this);
			return @this;
		}

		/// <summary>
		/// Null, and a destroyed or missing Unity object (which compares equal to null), give None.
		/// </summary>
		public static Option<T> ToOption<T>(this T value) => value == null || (value is UnityEngine.Object o && o == null)
			? Functional.None
			: Functional.Some(value);
	}
}
