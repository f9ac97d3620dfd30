/*
 * Extension helpers that join sequences with Option: a first-match lookup that returns an Option,
 * an eager for-each, and two Bind overloads that flatten inner sequences or Options.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALDEZO {
	public static partial class EnumerableExt {
		/// <summary>
		/// Returns at the first match, so the rest of source is not enumerated; an empty source or
		/// no match gives None.
		/// </summary>
		public static Option<T> FirstOrNone<T>(this IEnumerable<T> source, Func<T, bool> predicate) {
			foreach (var t in source)
				if (predicate(t)) return t;
			return Functional.None;
		}

		public static void ForEachDo<T>(this IEnumerable<T> source, Action<T> action) {
			foreach (var t in source) action(t);
		}

		public static IEnumerable<R> Bind<T, R>(this IEnumerable<T> source, Func<T, IEnumerable<R>> func) => source.SelectMany(func);

		/// <summary>
		/// Keeps the values of the Somes and drops the Nones.
		/// </summary>
		public static IEnumerable<R> Bind<T, R>(this IEnumerable<T> source, Func<T, Option<R>> func) => source.SelectMany(t => func(t).AsEnumerable());
	}
}
