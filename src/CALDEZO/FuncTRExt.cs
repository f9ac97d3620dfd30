using System;
using UniRx;

namespace CALDEZO {
  public static partial class FuncTRExt {
    /// <summary>
    /// Apply function g to f(x) where the initial query is passed through env
    /// </summary>
    /// <param name="f">Initial query</param>
    /// <param name="g">Function to compose with query function</param>
    /// <typeparam name="Env">Environment to pass through the two functions</typeparam>
    /// <typeparam name="T">Type of the first result</typeparam>
    /// <typeparam name="R">Final composed result</typeparam>
    public static Func<Env, R> Map<Env, T, R>(this Func<Env, T> f, Func<T, R> g) =>
      x => g(f(x));

    // binds two functions together (f) that consume the environment anc (g) the function contained within the environment
    public static Func<Env, R> Bind<Env, T, R>(this Func<Env, T> f, Func<T, Func<Env, R>> g) => env => g(f(env))(env);
    /// <summary>
    /// Runs f on env, then passes both its result and the same env to g.
    /// </summary>
    public static Func<Env, R> Bind<Env, T, R>(this Func<Env, T> f, Func<T, Env, R> g) => env => g(f(env), env);

    // allows us to support linq syntax for query function
    public static Func<Env, R> Select<Env, T, R>(this Func<Env, T> f, Func<T, R> g) => f.Map(g);

    /// <summary>
    /// Lets LINQ query syntax chain environment-reading functions; every step receives the same
    /// env.
    /// </summary>
    public static Func<Env, P> SelectMany<Env, T, R, P>(
      this Func<Env, T> f,
      Func<T, Func<Env, R>> bind,
      Func<T, R, P> project) {
      return env => {
        var t = f(env);
        var r = bind(t)(env);
        return project(t, r);
      };
    }
  }
}
