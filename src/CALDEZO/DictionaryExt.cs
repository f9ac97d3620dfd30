/*
 * Looks a key up in any dictionary and returns the value as Some, or None when the key is absent,
 * rather than throwing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;

namespace CALDEZO {
  public static partial class DictionaryExt {
    public static Option<T> Lookup<K, T>(this IDictionary<K, T> dict, K key) => dict.TryGetValue(key, out var value)
                        ? Functional.Some(value)
                        : Functional.None;
  }
}
