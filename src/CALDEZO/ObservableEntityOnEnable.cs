/*
 * Pushes its GameObject's Entity into a stream each time the object is enabled, and completes the
 * stream on destroy. The subject is created on the first ObserveEntity call, so enables before
 * then emit nothing.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;

namespace CALDEZO {
  [DisallowMultipleComponent]
  public partial class ObservableEntityOnEnable : ObservableTriggerBase, ECS.IEntityProvider {
    Subject<ECS.Entity> onEvent;
    ECS.Entity e;

    ECS.Entity EntityRef {
      get { return e ?? (e = GetComponent<ECS.Entity>()); }
    }

    void OnEnable() {
      if(null == onEvent) return;
      onEvent.OnNext(EntityRef);
    }

    public IObservable<ECS.Entity> ObserveEntity() {
      return onEvent ?? (onEvent = new Subject<ECS.Entity>());
    }

    protected override void RaiseOnCompletedOnDestroy() {
      if(null == onEvent) return;
      onEvent.OnCompleted();
    }
  }
}
