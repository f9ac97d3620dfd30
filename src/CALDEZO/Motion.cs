using System;

using UnityEngine;
using Sirenix.Serialization;

namespace CALDEZO {
  /// <summary>
  /// Motion. A namespace for primitives describing motion
  /// </summary>
  public static partial class Motion {
    /// <summary>Point.</summary>
    /// <remarks>
    /// ## Remarks
    /// Rather than encode time directly in the point, I decided
    /// instead to wrap a Vector3 with sole intent being to
    /// represent just a target POINT.
    /// </remarks>
    [Serializable]
    public partial struct Point {
      public Vector3 Value { get; }

      public Point(Vector3 v) { Value = v; }

      /// <summary>
      /// Implicit conversions let Point stand in anywhere a Vector3 or a string is expected.
      /// </summary>
      public static implicit operator Point(Vector3 v) => new Point(v);
      public static implicit operator Vector3(Point d) => d.Value;
      public static implicit operator string(Point d) => d.Value.ToString();
    }

    /// <summary>Direction.</summary>
    /// <remarks>
    /// ## Remarks
    /// Similar to the rational for MotionPoint,
    /// a wrapper around a Vector3 to prefer using the
    /// type explicitly for directions.
    /// </remarks>
    /// <value>The unit direction.</value>
    [Serializable]
    public partial struct Direction {
      public Vector3 Value { get; }

      /// <summary>
      /// Always normalized; a zero vector stays zero.
      /// </summary>
      public Direction(Vector3 v) { Value = v.normalized; }

      public static implicit operator Direction(Vector3 v) => new Direction(v);
      public static implicit operator Vector3(Direction d) => d.Value;
      public static implicit operator string(Direction d) => d.Value.ToString();
    }

    /// <summary>Size2 d.</summary>
    [Serializable]
    public partial struct Size2D {
      public float Width, Height;

      public Size2D(float width, float height) {
        Width = width;
        Height = height;
      }

      public Size2D(Vector2 v) {
        Width = v.x;
        Height = v.y;
      }

      /// <summary>
      /// Drops z; only x and y become Width and Height.
      /// </summary>
      public Size2D(Vector3 v) {
        Width = v.x;
        Height = v.y;
      }

      public static implicit operator Size2D(Vector3 v) => new Size2D(v);
      public static implicit operator Vector2(Size2D s) => new Vector2(s.Width, s.Height);
      public static implicit operator Vector3(Size2D s) => new Vector3(s.Width, s.Height);
    }

    /// <summary>Size3 d.</summary>
    [Serializable]
    public partial struct Size3D {
      public float Width, Height, Length;

      public Size3D(float width, float height, float length) {
        Width = width;
        Height = height;
        Length = length;
      }

      public Size3D(Vector3 v) {
        Width = v.x;
        Height = v.y;
        Length = v.z;
      }

      public static implicit operator Size3D(Vector3 v) => new Size3D(v);
      public static implicit operator Vector3(Size3D s) => new Vector3(s.Width, s.Height, s.Length);
    }

    public partial interface IMovable {
      GameObject GameObject { get; }
      bool IsActive();
      void SetDestination(Point point);
      Point ValidatePoint(Point point, float distance);
    }
  }
}
