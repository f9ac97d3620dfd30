/*
 * Applies modifiers in list order, feeding each result to the next: 10 with +2 then ×3 gives 36.
 */
using System;
using System.Collections.Generic;
using UniRx;

namespace CALDEZO {
  public static partial class Skills {
    public class ModList<T> : List<Func<T, T>> {}
    public static T ApplyMods<T>(this ModList<T> list, T start) {
      foreach(var mod in list) {
        start = mod(start);
      }

      return start;
    }
  }
}
