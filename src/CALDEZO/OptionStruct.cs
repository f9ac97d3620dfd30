using System;
using System.Collections.Generic;

namespace CALDEZO {
	/// <summary>
	/// A value that is either <see cref="Some{T}"/> or <seealso cref="None"/>. 
	/// </summary>
	public struct Option<T> : IEquatable<Option.None>, IEquatable<Option<T>> {
		/// <summary>
		/// default(Option&lt;T&gt;) leaves isSome false, so every default value is None; the
		/// conversion from None relies on this.
		/// </summary>
		readonly T value;

		readonly bool isSome;
		Option(T value) {
			// A Some can never hold null; a null T becomes None through the implicit conversion
			// below.
			if (value == null) throw new ArgumentNullException();
			this.isSome = true;
			this.value = value;
		}

		bool isNone => !isSome;

		public static implicit operator Option<T>(Option.None _) => default;

		public static implicit operator Option<T>(Option.Some<T> some) => new Option<T>(some.Value);

		public static implicit operator Option<T>(T value) => value == null ? Functional.None : Functional.Some(value);

		public R Match<R>(Func<R> None, Func<T, R> Some) => isSome
			? Some(this.value)
			: None();

		/// <summary>
		/// Access the option as an enumerable. 'Some' results in a single element in the list and 
		/// 'None' results in an empty list
		/// </summary>
		public IEnumerable<T> AsEnumerable() {
			if (isSome) yield return value;
		}

		/// <summary>
		/// Two Nones are equal. value.Equals is only reached when both are Some, so it never runs
		/// on a null value.
		/// </summary>
		public bool Equals(Option<T> other) => isSome == other.isSome && (isNone || value.Equals(other.value));

		public bool Equals(Option.None a) => isNone;

		public static bool operator ==(Option<T> @this, Option<T> other) => @this.Equals(other);

		public static bool operator !=(Option<T> @this, Option<T> other) => !(@this == other);

		public override string ToString() => isSome ? $"Some({value})" : "None";
	}
}

namespace CALDEZO.Option {
	/// <summary>
	/// A tag type that indicates the 'None'/empty case
	/// </summary>
	public struct None {
		internal static readonly None Default = default;
	}

	/// <summary>
	/// A wrapper around a value that indicates the 'Some' case
	/// </summary>
	/// <remarks>Exposed publicly because it's useful for defining matcher functions, etc.</remarks>
	public struct Some<T> {
		internal Some(T value) {
			if (value == null) throw new ArgumentNullException(nameof(value), "Cannot wrap a null value in a 'Some'; use 'None' instead");
			this.Value = value;
		}

		internal T Value { get; }
	}
}
