// Stand-in for the UniRx reactive library: ReactiveProperty and ReactiveCollection, Subscribe, and the main-thread
// timers (Observable.Timer), which run on the engine clock inside the frame loop. A plain replacement so the game's
// scripts run without Unity.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace UniRx
{
    // Subscribe gives the current value at once, then each change; setting an equal value does not notify.
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        [SerializeField] T value;
        [NonSerialized] readonly List<IObserver<T>> observers = new List<IObserver<T>>();

        public ReactiveProperty() { }
        public ReactiveProperty(T initialValue) { value = initialValue; }

        public T Value
        {
            get => value;
            set { if (!EqualityComparer<T>.Default.Equals(this.value, value)) SetValueAndForceNotify(value); }
        }

        public void SetValueAndForceNotify(T value)
        {
            this.value = value;
            foreach (var o in observers.ToArray()) o.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(value);
            observers.Add(observer);
            return new Disposer(() => observers.Remove(observer));
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty() { }
        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class ReactiveCollection<T> : Collection<T>
    {
        public ReactiveCollection() { }
        public ReactiveCollection(IEnumerable<T> collection) { foreach (var item in collection) Add(item); }
    }

    public static class Observable
    {
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => new AnonymousObservable<T>(subscribe);

        // Gives 0 once dueTime of engine time has passed (in a later frame, even for a zero time), then completes.
        public static IObservable<long> Timer(TimeSpan dueTime) =>
            Create<long>(o => EngineHost.AddTimer(dueTime.TotalSeconds, -1, n => { o.OnNext(n); o.OnCompleted(); }));
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => source.Subscribe(new AnonymousObserver<T>(onNext));
    }

    sealed class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;
        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer) ?? new Disposer(null);
    }

    sealed class AnonymousObserver<T> : IObserver<T>
    {
        readonly Action<T> onNext;
        bool stopped;
        public AnonymousObserver(Action<T> onNext) { this.onNext = onNext; }
        public void OnNext(T value) { if (!stopped) onNext(value); }
        public void OnCompleted() => stopped = true;

        public void OnError(Exception error)
        {
            stopped = true;
            ExceptionDispatchInfo.Capture(error).Throw();
        }
    }

    sealed class Disposer : IDisposable
    {
        Action action;
        public Disposer(Action action) { this.action = action; }

        public void Dispose()
        {
            var a = action;
            action = null;
            a?.Invoke();
        }
    }
}
