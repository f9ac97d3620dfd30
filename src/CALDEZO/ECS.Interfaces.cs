/*
 * Contracts that link entity sources to entity consumers: providers expose entities as an
 * observable stream or a reactive collection, and handlers take them one at a time or as a batch.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System.Collections.Generic;

namespace CALDEZO {
  public static partial class ECS {
    public partial interface IEntityProvider {
      IObservable<Entity> ObserveEntity();
    }

    public partial interface IEntityCollectionProvider {
      UniRx.ReactiveCollection<Entity> Entities { get; }
    }

    public partial interface IEntityHandler {
      void Handle(Entity entity);
    }

    public partial interface IEntityCollectionHandler {
      void Handle(IEnumerable<Entity> entities);
    }
  }
}
