/*
 * Base MonoBehaviour for entities, holding a serialized id, tag flags, a component-id flag set and
 * a map from component type to component. Awake records the instance id, registers every
 * RhinoComponent already on the GameObject, adds a RegisterEntity bound to this entity, then calls
 * the OnAwake hook for subclasses. Presence of components and tags is tested by bitwise AND on
 * these flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

namespace CALDEZO {
  public static partial class ECS {
    public abstract partial class Entity : SerializedMonoBehaviour {
      // Read through, not cached in Awake: a pooled clone of an inactive prefab has not woken yet.
      public GameObject GameObject => gameObject;
      public Transform Transform => transform;

      [OdinSerialize]
      public ECS.EntityId Id { get; private set; }

      [OdinSerialize]
      public ECS.Tag Tags { get; private set; }

      [OdinSerialize, ReadOnly]
      public int InstanceId { get; protected set; }

      protected ECS.ComponentId ComponentIdFlags { get; set; }

      readonly Dictionary<System.Type, ECS.RhinoComponent> components = new Dictionary<System.Type, ECS.RhinoComponent>();

      private void Awake() {
        InstanceId = gameObject.GetInstanceID();

        foreach (var comp in gameObject.GetComponents<ECS.RhinoComponent>()) {
          AddComp(comp);
        }

        GameObject.AddComponent<RegisterEntity>().Attach(this);

        // overridable hook
        OnAwake();
      }

      protected virtual void OnAwake() {}

      /// <summary>
      /// Any shared bit counts, so an id combining several flags is true when just one of them is
      /// present.
      /// </summary>
      public bool HasComp(ComponentId id) { return (ComponentIdFlags & id) != 0; }

      public T GetComp<T>(ECS.ComponentId id)
        where T : ECS.RhinoComponent {
        return components[typeof(T)] as T;
      }

      public Option<T> GetCompSafe<T>()
        where T : ECS.RhinoComponent {
        return components.Lookup(typeof(T)).Map(c => c as T);
      }

      public void AddComp(ECS.RhinoComponent comp) {
        // Keyed by runtime type, so adding a second component of the same type throws
        // ArgumentException.
        components.Add(comp.GetType(), comp);
        comp.Attach(this);
        ComponentIdFlags |= comp.ComponentId;
      }

      public void RemoveComp(ECS.ComponentId comp) {
        // Keys are copied with ToList first, because removing from a dictionary while enumerating
        // it throws.
        foreach (var key in components.Where(kv => kv.Value.ComponentId == comp).Select(kv => kv.Key).ToList())
          components.Remove(key);
        ComponentIdFlags &= ~comp;
      }

      public bool HasTag(Tag id) { return (Tags & id) != 0; }
      public void AddTag(Tag id) { Tags |= id; }
      public void RemoveTag(Tag id) { Tags &= ~id; }
    }
  }
}
