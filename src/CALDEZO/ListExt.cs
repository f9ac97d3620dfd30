using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CALDEZO {
  public static partial class ListExt {
    /// <summary>
    /// Fisher-Yates shuffle in place; the same seed and count always give the same order.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list, int seed) {
      Random rand = new Random(seed);

      int n = list.Count;
      while (n > 1) {
        n--;
        int k = rand.Next(n + 1);
        T value = list[k];
        list[k] = list[n];
        list[n] = value;
      }
    }

  /// <summary>
  /// match on an ienumerable of values with two params only
  /// leads to more expressive code. finer grained control
  /// allows determination whether or not a ToList() call
  /// is warranted.
  /// </summary>
  /// <param name="list"></param>
  /// <param name="Empty"></param>
  /// <param name="Otherwise"></param>
  /// <typeparam name="T"></typeparam>
  /// <typeparam name="TR"></typeparam>
  /// <returns></returns>
    public static TR Match<T, TR>(this IList<T> list,
      Func<TR> Empty,
      Func<IEnumerable<T>, TR> Otherwise) =>
      list.Count == 0
      ? Empty()
      : Otherwise(list);

  /// <summary>
  /// match on ienumerable of values with three params only.
  /// tries to further simplify JustOne leads to more readable
  /// chaining of 'if-elses'. Otherwise, lifts a IEnumerable<T>
  /// for further querying.
  /// </summary>
  /// <param name="list"></param>
  /// <param name="Empty"></param>
  /// <param name="JustOne"></param>
  /// <param name="Otherwise"></param>
  /// <typeparam name="T"></typeparam>
  /// <typeparam name="TR"></typeparam>
  /// <returns></returns>
    public static TR Match<T, TR>(this IList<T> list,
      Func<TR> Empty,
      Func<T, TR> JustOne,
      Func<IEnumerable<T>, TR> Otherwise) {
        // A single element goes to JustOne; zero or two and more take the other branches.
        switch(list.Count) {
          case 0: return Empty();
          case 1: return JustOne(list[0]);
          default: return Otherwise(list);
        }
      }

    public static List<T> AddTo<T>(this List<T> list, T item) { list.Add(item); return list; }
    public static List<T> RemoveFrom<T>(this List<T> list, T item) { list.Remove(item); return list; }
  }
}
