using System;
using UniRx;

namespace CALDEZO {
  public static partial class ActionExt {
    /// <summary>
    /// embed an action in a func to return unit
    /// </summary>
    public static Func<Unit> ToFunc(this Action action) => () => { action(); return Functional.unit; };

    public static Func<T, Unit> ToFunc<T>(this Action<T> action) => t => { action(t); return Functional.unit; };

    /// <summary>
    /// Wraps an action so it fits APIs that expect a Func returning Unit.
    /// </summary>
    public static Func<T1, T2, Unit> ToFunc<T1, T2>(this Action<T1, T2> action) => ( t1, t2) => { action(t1, t2); return Unit.Default; };
  }
}
