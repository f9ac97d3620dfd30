/*
 * Base for the components an Entity gathers on Awake: it carries a serialized component-id flag
 * and records its owning entity through Attach.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;

using UnityEngine;

namespace CALDEZO {
  public static partial class ECS {
    public abstract partial class RhinoComponent : SerializedMonoBehaviour {
      [OdinSerialize]
      public ComponentId ComponentId { get; }

      public Entity Owner { get; private set; }

      public virtual void Attach(Entity owner) { Owner = owner; }
    }
  }
}
