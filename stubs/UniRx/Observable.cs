// Stand-in for UniRx: Unit, Observer, Subscribe and the operators the project calls, handed on to System.Reactive;
// EveryUpdate and Interval run on the engine stand-in's frames through MainThreadDispatcher.
using System;
using System.Collections;
using System.Runtime.ExceptionServices;
using UniRx.Triggers;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    [Serializable]
    public readonly struct Unit : IEquatable<Unit>
    {
        public static Unit Default => default;
        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
    }

    public static class Observer
    {
        public static IObserver<T> Create<T>(Action<T> onNext, Action<Exception> onError = null, Action onCompleted = null) =>
            System.Reactive.Observer.Create(onNext, onError ?? (e => ExceptionDispatchInfo.Capture(e).Throw()), onCompleted ?? (() => { }));
    }

    public static class ObservableExtensions
    {
        // One method with optional parameters instead of UniRx's overloads: where a file also says `using System;`,
        // System.Reactive's own Subscribe (needing no defaults) wins rather than the call being ambiguous.
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError = null, Action onCompleted = null) =>
            source.Subscribe(Observer.Create(onNext, onError, onCompleted));
    }

    public static class Observable
    {
        public static IObservable<T> Empty<T>() => Rx.Empty<T>();
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);

        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, GameObject target) =>
            Rx.TakeUntil(source, target.OnDestroyAsObservable());

        // Emits 0, 1, 2... on every frame's dispatcher Update from the next one on.
        public static IObservable<long> EveryUpdate() => Frames(() => () => true);

        // Counts the engine's scaled Time.deltaTime frame by frame; emits each time a period has gone by.
        public static IObservable<long> Interval(TimeSpan period) => Frames(() =>
        {
            var seconds = (float)period.TotalSeconds;
            var elapsed = 0f;
            return () =>
            {
                elapsed += Time.deltaTime;
                if (elapsed < seconds) return false;
                elapsed -= seconds;
                return true;
            };
        });

        static IObservable<long> Frames(Func<Func<bool>> newTick) => Rx.Create<long>(observer =>
        {
            var stopped = false;
            MainThreadDispatcher.StartUpdateMicroCoroutine(Run(observer, newTick(), () => stopped));
            return () => stopped = true;
        });

        static IEnumerator Run(IObserver<long> observer, Func<bool> tick, Func<bool> stopped)
        {
            var count = 0L;
            while (!stopped())
            {
                if (tick()) observer.OnNext(count++);
                yield return null;
            }
        }
    }
}
