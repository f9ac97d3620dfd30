/*
 * Cuts a string to at most maxLength characters, so "abcdef" with 3 gives "abc", leaving null or
 * empty unchanged; also tests for a substring ignoring case.
 */
using System;
using UnityEngine;

namespace CALDEZO {
  public static partial class StringExt {
    public static string Truncate(this string value, int maxLength) {
      if (string.IsNullOrEmpty(value)) return value;
      return value.Length <= maxLength ? value : value.Substring(0, maxLength);
    }

    public static bool ContainsIgnoreCase(this string source, string toCheck, StringComparison comp = StringComparison.CurrentCultureIgnoreCase) => source.IndexOf(toCheck, comp) >= 0;
  }
}
