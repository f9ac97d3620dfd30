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
      Enemy = 1 << 1,
      Projectile = 1 << 2,
      Pickup = 1 << 3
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
      HealthModifier = 1 << 3,
      StatCollection = 1 << 4,
      Melee = 1 << 5,
      Shooter = 1 << 6,
      Projectile = 1 << 7,
      ProximityCollector = 1 << 8,
      ItemDrops = 1 << 9
    }
  }
}
