/*
 * Maps GameObjects to their entities in a dictionary whose changes can be observed.
 */
using UniRx;
using UnityEngine;

namespace CALDEZO {
  public static partial class ECS {
    public class Container : ReactiveDictionary<GameObject, Entity> {}
  }
}
