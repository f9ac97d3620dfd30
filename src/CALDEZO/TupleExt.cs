using System;

namespace CALDEZO {
  public static partial class TupleExt {
    /// <summary>
    /// destructure a tuple into a function
    /// </summary>
    public static R Match<T1, T2, R>(this (T1, T2) @this, Func<T1, T2, R> func) => func(@this.Item1, @this.Item2);

    /// <summary>
    /// destructure a tuple into a function
    /// </summary>
    public static void Tap<T1, T2>(this (T1, T2) @this, Action<T1, T2> act) => act(@this.Item1, @this.Item2);

    public static T1 First<T1, T2>(this (T1, T2) t) => t.Item1;
    public static T2 Second<T1, T2>(this (T1, T2) t) => t.Item2;
  }
}
