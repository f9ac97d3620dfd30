/*
 * On Awake, subscribes every handler to every provider's entity stream, so each entity a provider
 * emits reaches all handlers.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UniRx;

namespace CALDEZO {
  public partial class ProvideForHandlers : SerializedMonoBehaviour {
    [SerializeField] ECS.IEntityProvider[] providers;
    [SerializeField] ECS.IEntityHandler[] handlers;

    void Awake() {
      foreach(var p in providers)
      foreach(var h in handlers) {
        p.ObserveEntity().Subscribe(h.Handle);
      }
    }
  }
}
