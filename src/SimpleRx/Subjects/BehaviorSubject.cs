using System;

namespace SimpleRx.Subjects
{
    /// <summary>
    /// Subject that keeps its latest value: a new subscriber gets that value at once, starting with
    /// the one given to the constructor, and then every later one.
    /// </summary>
    public class BehaviorSubject<T> : Subject<T>
    {
        private T value;

        public BehaviorSubject(T value)
        {
            this.value = value;
        }

        public override void OnNext(T value)
        {
            this.value = value;
            base.OnNext(value);
        }

        public override IDisposable Subscribe(IObserver<T> observer)
        {
            IDisposable subscription = base.Subscribe(observer);
            observer.OnNext(value);
            return subscription;
        }
    }
}
