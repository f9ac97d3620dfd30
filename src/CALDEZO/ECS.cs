/*
 * Turns a GameObject's trigger, enable and disable events into streams of entities. Each method
 * gets or adds the matching observer component on the object and returns its stream, so repeated
 * calls share one component and one stream; a null object gets an empty stream instead.
 */
using System;
using UniRx;
using UnityEngine;

namespace CALDEZO {
  public static partial class ECS {
    public static IObservable<Entity> OnEntityTriggerEnterAsObservable(this GameObject go) {
      return null == go ? Observable.Empty<Entity>()
              : go.GetOrAddComponent<ObservableEntityOnTriggerEnter>().ObserveEntity();
    }

    public static IObservable<Entity> OnEntityTriggerExitAsObservable(this GameObject go) {
      return null == go ? Observable.Empty<Entity>()
              : go.GetOrAddComponent<ObservableEntityOnTriggerExit>().ObserveEntity();
    }

    public static IObservable<Entity> OnEntityTriggerStayAsObservable(this GameObject go) {
      return null == go ? Observable.Empty<Entity>()
              : go.GetOrAddComponent<ObservableEntityOnTriggerStay>().ObserveEntity();
    }

    public static IObservable<Entity> OnEntityEnableAsObservable(this GameObject go) {
      // Unity overloads == for its objects, so a destroyed GameObject also counts as null here and
      // gets the empty stream.
      if(null == go || null == go.gameObject) return Observable.Empty<Entity>();
      return go.GetOrAddComponent<ObservableEntityOnEnable>().ObserveEntity();
    }

    public static IObservable<Entity> OnEntityDisableAsObservable(this GameObject go) {
      if(null == go || null == go.gameObject) return Observable.Empty<Entity>();
      return go.GetOrAddComponent<ObservableEntityOnDisable>().ObserveEntity();
    }
  }
}
