using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace CALDEZO {
	public static class OptionExt {
		/// <summary>
		/// Gives Some only when both the function and the argument are Some; otherwise the function
		/// is never called.
		/// </summary>
		public static Option<R> Apply<T, R>(this Option<Func<T, R>> @this, Option<T> arg) => @this.Match(
			None: () => (Option<R>) Functional.None,
			Some: func => arg.Match(
				None: () => Functional.None,
				Some: val => Functional.Some(func(val))
			)
		);

		/// <summary>
		/// Supplies the first argument only; the result is an Option of a function over the
		/// remaining arguments.
		/// </summary>
		public static Option<Func<T2, R>> Apply<T1, T2, R>(this Option<Func<T1, T2, R>> @this, Option<T1> arg) => @this
			.Map(Functional.Curry)
			.Apply(arg);

		public static Option<Func<T2, T3, R>> Apply<T1, T2, T3, R>(this Option<Func<T1, T2, T3, R>> @this, Option<T1> arg) => @this
			.Map(Functional.CurryFirst)
			.Apply(arg);

		public static Option<R> Bind<T, R>(this Option<T> optT, Func<T, Option<R>> f) => optT.Match(
			None: () => Functional.None,
			Some: f
		);

		/// <summary>
		/// Turns the Option into a sequence first, so None yields an empty sequence and Some yields
		/// whatever func returns.
		/// </summary>
		public static IEnumerable<R> Bind<T, R>(this Option<T> @this, Func<T, IEnumerable<R>> func) => @this.AsEnumerable().Bind(func);

		/// <summary>
		/// Gives Some(unit) when the action ran and None when it did not.
		/// </summary>
		public static Option<Unit> ForEach<T>(this Option<T> @this, Action<T> action) => @this.Map(action.ToFunc());

		/// <summary>
		/// Execute an action if the Option it is called on is a 'None'
		/// </summary>
		/// <returns>Unit</returns>
		public static Unit ForNone<T>(this Option<T> @this, Action action) {
			if (!@this.IsSome()) action();
			return Functional.unit;
		}

		public static Option<R> Map<T, R>(this Option.None a, Func<T, R> f) => Functional.None;

		public static Option<R> Map<T, R>(this Option.Some<T> some, Func<T, R> f) => Functional.Some(f(some.Value));

		public static Option<R> Map<T, R>(this Option<T> optT, Func<T, R> f) => optT.Match(
			None: () => Functional.None,
			Some: t => Functional.Some(f(t))
		);

		public static Option<Func<T2, R>> Map<T1, T2, R>(this Option<T1> @this, Func<T1, T2, R> func) => @this.Map(func.Curry());

		public static Option<Func<T2, T3, R>> Map<T1, T2, T3, R>(this Option<T1> @this, Func<T1, T2, T3, R> func) => @this.Map(func.CurryFirst());

		/// <summary>
		/// The match function will take 2 callbacks and run the corresponding one depending on if
		/// the option its called on is a <see cref="Option.Some{T}"/> or a <see cref="Option.None"/>. This is the most imperative form
		/// of the <see cref="O:OptionExt.Match"/> overloads.
		/// </summary>
		/// <param name="this">The Option to run the Match on</param>
		/// <param name="None">Action to run if this is a 'None'</param>
		/// <param name="Some">Action to run if this is a 'Some'</param>
		/// <returns>Unit</returns>
		/// <see cref="O:OptionExt.Match"/>
		public static Unit Match<T>(this Option<T> @this, Action None, Action<T> Some) => @this.Match(None.ToFunc(), Some.ToFunc());

		/// <summary>
		/// Returns 'true' if the object is a <see cref="Option.Some{T}"/>, 'false' if it is a <see cref="Option.None"/>.
		/// </summary>
		public static bool IsSome<T>(this Option<T> @this) => @this.Match(
			None: () => false,
			Some: _ => true
		);

		/// <summary>
		/// Unwrap the value of an Option
		/// </summary>
		/// <returns>The wrapped value, if it's a 'Some'</returns>
		/// <exception cref="InvalidOperationException">When called on a 'None'</exception>
		public static T ValueUnsafe<T>(this Option<T> @this) => @this.Match(
			None: () => throw new InvalidOperationException(),
			Some: t => t
		);

		public static T GetOrElse<T>(this Option<T> opt, T defaultValue) => opt.Match(None: () => defaultValue, Some: t => t);

		/// <summary>
		/// The fallback only runs on None, so a costly default can be deferred here.
		/// </summary>
		public static T GetOrElse<T>(this Option<T> opt, Func<T> fallback) => opt.Match(None: () => fallback(), Some: t => t);

		public static Option<T> OrElse<T>(this Option<T> left, Option<T> right) => left.Match(
			None: () => right,
			Some: _ => left
		);

		/// <summary>
		/// right is only evaluated when left is None; a Some left is returned unchanged.
		/// </summary>
		public static Option<T> OrElse<T>(this Option<T> left, Func<Option<T>> right) => left.Match(
			None: () => right(),
			Some: _ => left
		);

		// Linq extensions
		public static Option<R> Select<T, R>(this Option<T> @this, Func<T, R> func) => @this.Map(func);

		/// <summary>
		/// The predicate only runs on a Some, and a failing test turns it into None.
		/// </summary>
		public static Option<T> Where<T>(this Option<T> optT, Func<T, bool> predicate) => optT.Match(
			None: () => Functional.None,
			Some: t => predicate(t)
				? optT
				: Functional.None
		);

		/// <summary>
		/// Backs query syntax with several from clauses. project receives both values, and a None
		/// at either step gives None.
		/// </summary>
		public static Option<RR> SelectMany<T, R, RR>(this Option<T> opt, Func<T, Option<R>> bind, Func<T, R, RR> project) => opt.Match(
			None: () => Functional.None,
			Some: t => bind(t).Match(
				None: () => Functional.None,
				Some: r => Functional.Some(project(t, r))
			)
		);
	}
}
