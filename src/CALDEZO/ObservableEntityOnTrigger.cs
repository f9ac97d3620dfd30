/*
 * Trigger components that turn collider enter, exit and stay events into streams of entities. The
 * shared base creates one subject on the first ObserveEntity call, completes it on destroy, and
 * resolves the other collider to an entity. Events that arrive before anyone observes, or from
 * colliders that resolve to no entity, emit nothing.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;
using static CALDEZO.ECS;

namespace CALDEZO {
  /// <summary>Observable EventTrigger Base.</summary>
  [DisallowMultipleComponent]
  public abstract partial class ObservableEntityOnTriggerBase : ObservableTriggerBase, ECS.IEntityProvider{
    protected Subject<Entity> onTriggerEvent;

    public IObservable<ECS.Entity> ObserveEntity() {
      return onTriggerEvent ?? (onTriggerEvent = new Subject<Entity>());
    }

    protected override void RaiseOnCompletedOnDestroy() {
      if(null == onTriggerEvent) return;
      onTriggerEvent.OnCompleted();
    }

    protected Option<Entity> GetEntity(Collider col) {
      var maybeEntity = col.gameObject.GetComponentSafe<ECS.Entity>();

      // An Entity on the collider's own object wins over an EntityReference there; with neither,
      // the result is None.
      return maybeEntity.IsSome()
        ? maybeEntity.ValueUnsafe()
        : col.gameObject.GetComponentSafe<EntityReference>().Select(e => e.Ref);
    }
  }

  [DisallowMultipleComponent]
  public partial class ObservableEntityOnTriggerEnter : ObservableEntityOnTriggerBase {
    void OnTriggerEnter(Collider other) {
      // Skips entity resolution entirely until a subscriber has requested the stream.
      if(null == onTriggerEvent) return;
      var maybeEntity = GetEntity(other);
      if(maybeEntity.IsSome()) onTriggerEvent.OnNext(maybeEntity.ValueUnsafe());
    }
  }

  [DisallowMultipleComponent]
  public partial class ObservableEntityOnTriggerExit : ObservableEntityOnTriggerBase {
    void OnTriggerExit(Collider other) {
      if(null == onTriggerEvent) return;
      var maybeEntity = GetEntity(other);
      if(maybeEntity.IsSome()) onTriggerEvent.OnNext(maybeEntity.ValueUnsafe());
    }
  }

  [DisallowMultipleComponent]
  public partial class ObservableEntityOnTriggerStay : ObservableEntityOnTriggerBase {
    void OnTriggerStay(Collider other) {
      if(null == onTriggerEvent) return;
      var maybeEntity = GetEntity(other);
      if(maybeEntity.IsSome()) onTriggerEvent.OnNext(maybeEntity.ValueUnsafe());
    }
  }
}
