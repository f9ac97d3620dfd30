using System;

namespace CALDEZO {
  public static partial class ECS {
    /// <summary>
    /// Kind of an entity; keys the per-kind config values (health, attack, heal, stats).
    /// </summary>
    public enum EntityId {
      None,
      Player,
      Enemy,
      Projectile,
      Pickup
    }

    [Flags]
    public enum Tag {
      None = 0,
      Player = 1,
      Pickup = 1 << 1
    }

    /// <summary>
    /// One bit per RhinoComponent kind; an entity ORs the ids of its attached components.
    /// </summary>
    [Flags]
    public enum ComponentId {
      None = 0,
      Health = 1,
      HealthDecay = 1 << 1,
      HealthEvents = 1 << 2,
      Melee = 1 << 3
    }
  }
}
