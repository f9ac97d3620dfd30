/*
 * Fluent setters for an entity's position, scale, rotation, active flag, name, parent and layer.
 * Each one changes the entity's Transform or GameObject in place and returns the same entity, so
 * calls chain, as in e.WithName(n).WithPosition(p).
 */
using UnityEngine;

namespace CALDEZO {
  public static partial class ECS {
    /// <summary>
    /// Motion.Point converts implicitly to Vector3, so it assigns straight to the transform.
    /// </summary>
    public static Entity WithPosition(this Entity e, Motion.Point pt) {
      e.Transform.position = pt;
      return e;
    }

    public static Entity WithLocalPosition(this Entity e, Motion.Point pt) {
      e.Transform.localPosition = pt;
      return e;
    }

    public static Entity WithScale(this Entity e, Motion.Point pt) {
      e.Transform.localScale = pt;
      return e;
    }

    public static Entity WithRotation(this Entity e, Quaternion rot) {
      e.Transform.rotation = rot;
      return e;
    }

    public static Entity WithActiveFlag(this Entity e, bool active) {
      e.GameObject.SetActive(active);
      return e;
    }

    public static Entity WithName(this Entity e, string name) {
      e.GameObject.name = name;
      return e;
    }

    public static Entity WithParent(this Entity e, Transform p) {
      e.Transform.SetParent(p);
      return e;
    }

    public static Entity WithParent(this Entity e, GameObject go) {
      e.Transform.SetParent(go.transform);
      return e;
    }

    /// <summary>
    /// Puts the entity on the layer that the mask selects (a mask of one layer, e.g. 256 for layer 8).
    /// </summary>
    public static Entity WithLayer(this Entity e, LayerMask m) {
      // Log base 2 turns the mask's single set bit into its layer index: mask 256 gives log2 256 =
      // 8, which RoundToInt makes exact. The uint cast keeps a mask with the top bit set positive.
      e.GameObject.layer = Mathf.RoundToInt(Mathf.Log((uint) m.value, 2));
      return e;
    }

    public static Motion.Point GetPos(this Entity e) => e.Transform.position;
    public static Quaternion GetRot(this Entity e) => e.Transform.rotation;
  }
}
