// Stand-in for UniRx.Triggers: MonoBehaviours added to a GameObject turn the engine's messages into observables
// (System.Reactive subjects underneath).
using System;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx.Triggers
{
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        void OnDestroy() => RaiseOnCompletedOnDestroy();
        protected abstract void RaiseOnCompletedOnDestroy();
    }

    [DisallowMultipleComponent]
    public class ObservableTriggerTrigger : ObservableTriggerBase
    {
        Subject<Collider> onTriggerEnter, onTriggerExit;

        /// <summary>
        /// UniRx's trigger also relays OnTriggerStay; this one relays only enter and exit.
        /// </summary>
        void OnTriggerEnter(Collider other) => onTriggerEnter?.OnNext(other);
        void OnTriggerExit(Collider other) => onTriggerExit?.OnNext(other);

        public IObservable<Collider> OnTriggerEnterAsObservable() => onTriggerEnter ??= new Subject<Collider>();
        public IObservable<Collider> OnTriggerExitAsObservable() => onTriggerExit ??= new Subject<Collider>();

        protected override void RaiseOnCompletedOnDestroy()
        {
            onTriggerEnter?.OnCompleted();
            onTriggerExit?.OnCompleted();
        }
    }

    [DisallowMultipleComponent]
    public class ObservableEnableTrigger : ObservableTriggerBase
    {
        Subject<Unit> onDisable;

        /// <summary>
        /// UniRx's ObservableEnableTrigger also relays OnEnable; this one relays only OnDisable.
        /// </summary>
        void OnDisable() => onDisable?.OnNext(Unit.Default);

        public IObservable<Unit> OnDisableAsObservable() => onDisable ??= new Subject<Unit>();

        protected override void RaiseOnCompletedOnDestroy() => onDisable?.OnCompleted();
    }

    [DisallowMultipleComponent]
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        bool calledOnDestroy;
        Subject<Unit> onDestroy;

        void OnDestroy()
        {
            if (calledOnDestroy) return;
            calledOnDestroy = true;
            onDestroy?.OnNext(Unit.Default);
            onDestroy?.OnCompleted();
        }

        public IObservable<Unit> OnDestroyAsObservable() =>
            calledOnDestroy ? Rx.Return(Unit.Default) : onDestroy ??= new Subject<Unit>();
    }

    public static class ObservableTriggerExtensions
    {
        // A missing or destroyed target counts as already destroyed.
        public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject) =>
            gameObject == null ? Rx.Return(Unit.Default) : GetOrAdd<ObservableDestroyTrigger>(gameObject).OnDestroyAsObservable();

        public static IObservable<Unit> OnDisableAsObservable(this GameObject gameObject) =>
            gameObject == null ? Rx.Empty<Unit>() : GetOrAdd<ObservableEnableTrigger>(gameObject).OnDisableAsObservable();

        public static IObservable<Collider> OnTriggerEnterAsObservable(this Component component) =>
            component == null ? Rx.Empty<Collider>() : GetOrAdd<ObservableTriggerTrigger>(component.gameObject).OnTriggerEnterAsObservable();

        public static IObservable<Collider> OnTriggerExitAsObservable(this Component component) =>
            component == null ? Rx.Empty<Collider>() : GetOrAdd<ObservableTriggerTrigger>(component.gameObject).OnTriggerExitAsObservable();

        static T GetOrAdd<T>(GameObject gameObject) where T : Component
        {
            var trigger = gameObject.GetComponent<T>();
            return trigger != null ? trigger : gameObject.AddComponent<T>();
        }
    }
}
