// Stand-in for UniRx: Subject, ReactiveProperty, ReactiveCollection and ReactiveDictionary, handing on to System.Reactive's subjects.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using RxSubject = System.Reactive.Subjects;

namespace UniRx
{
    public sealed class Subject<T> : IObserver<T>, IObservable<T>, IDisposable
    {
        readonly RxSubject.Subject<T> inner = new RxSubject.Subject<T>();
        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error);
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
        public void Dispose() => inner.Dispose();
        public bool HasObservers => inner.HasObservers;
    }

    // Pushes the current value to each new subscriber, then every change; setting an equal value notifies no one.
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        [SerializeField] T value;
        [NonSerialized] RxSubject.Subject<T> changed;

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                changed?.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(value);
            return (changed ??= new RxSubject.Subject<T>()).Subscribe(observer);
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    public readonly struct CollectionAddEvent<T>
    {
        public T Value { get; }
        public CollectionAddEvent(T value) { Value = value; }
    }

    [Serializable]
    public class ReactiveCollection<T> : Collection<T>
    {
        [NonSerialized] RxSubject.Subject<CollectionAddEvent<T>> added;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            added?.OnNext(new CollectionAddEvent<T>(item));
        }

        public IObservable<CollectionAddEvent<T>> ObserveAdd() => added ??= new RxSubject.Subject<CollectionAddEvent<T>>();
    }

    // The project only reads and writes it as a dictionary; no one observes its changes, so Dispose has nothing to complete.
    [Serializable]
    public class ReactiveDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IDisposable
    {
        public void Dispose() { }
    }
}
