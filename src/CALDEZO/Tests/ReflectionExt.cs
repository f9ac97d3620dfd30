/*
 * Test helper that sets a non-public instance field by name via reflection, logging an error when
 * no such field is found on the object's runtime type.
 */
using System.Reflection;
using UniRx;
using UnityEngine;

namespace CALDEZO.Tests {
  public static class ReflectionExt {
    public static Unit SetPrivateField<T>(this object obj, T fieldValue, string fieldName) =>
      obj.GetType()
        .GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
        .FirstOrNone(f => f.Name == fieldName)
        .Match(
          () => Debug.LogError("Field not found"),
          f => f.SetValue(obj, fieldValue));
  }
}
