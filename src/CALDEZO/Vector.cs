/*
 * Extension shorthands on Vector3 and Vector2 for distance, direction and mapping between axes,
 * plus Transform accessors that work in Motion.Point.
 */
using UnityEngine;

namespace CALDEZO {
  public static partial class Vector {
    public static float DistanceTo(this Vector3 from, Vector3 to) => Vector3.Distance(from, to);
    /// <summary>
    /// Gives zero when from equals to, because Unity normalizes a zero vector to zero.
    /// </summary>
    public static Vector3 DirectionTo(this Vector3 from, Vector3 to) => (to - from).normalized;
    /// <summary>
    /// Skips the square root, so compare the result with a squared threshold: a distance of 10
    /// units is 100.
    /// </summary>
    public static float DistSqr(this Vector3 a, Vector3 b) => (b - a).sqrMagnitude;

    /// <summary>
    /// Puts 2D input on the ground plane: (3, 4) becomes (3, 0, 4).
    /// </summary>
    public static Vector3 ToVector3XZ(this Vector2 v) => new Vector3(v.x, 0f, v.y);
    public static Vector3 ToVector3XY(this Vector2 v) => new Vector3(v.x, v.y, 0f);
    public static Vector3 Normalized(this Vector3 v) => v.normalized;
    public static Vector3 WithZ(this Vector3 v, float z) => new Vector3(v.x, v.y, z);
  }

  /// <summary>
  /// The Transform counterparts of the GameObject and Entity helpers.
  /// </summary>
  public static partial class TransformExt {
    public static Motion.Point GetPos(this Transform t) => t.position;
    public static Quaternion GetRot(this Transform t) => t.rotation;

    public static Transform WithPosition(this Transform t, Motion.Point pt) {
      t.position = pt;
      return t;
    }
  }
}
