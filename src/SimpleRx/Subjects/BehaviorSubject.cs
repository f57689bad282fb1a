using System;

namespace SimpleRx.Subjects
{
    /// <summary>
    /// Subject that keeps its latest value: a new subscriber gets that value at once, starting with
    /// the one given to the constructor, and then every later one.
    /// </summary>
    public class BehaviorSubject<T> : ISubject<T>, IDisposable
    {
        private readonly object gate = new object();
        private ImmutableList<IObserver<T>> observers = new ImmutableList<IObserver<T>>();
        private T value;
        private bool isDisposed;

        public BehaviorSubject(T value)
        {
            this.value = value;
        }

        public void OnNext(T value)
        {
            IObserver<T>[] current;
            lock (gate)
            {
                CheckDisposed();
                this.value = value;
                current = observers.Data;
            }

            foreach (var observer in current)
            {
                observer.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (observer == null)
            {
                throw new ArgumentNullException("observer");
            }

            T current;
            lock (gate)
            {
                CheckDisposed();
                observers = observers.Add(observer);
                current = value;
            }

            observer.OnNext(current);
            return new Subscription(this, observer);
        }

        /// <summary>
        /// After Dispose, OnNext and Subscribe throw ObjectDisposedException and subscribers hear
        /// nothing more.
        /// </summary>
        public void Dispose()
        {
            lock (gate)
            {
                isDisposed = true;
                observers = null;
                value = default(T);
            }
        }

        private void CheckDisposed()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(String.Empty);
            }
        }

        private void Unsubscribe(IObserver<T> observer)
        {
            lock (gate)
            {
                if (!isDisposed)
                {
                    observers = observers.Remove(observer);
                }
            }
        }

        private class Subscription : IDisposable
        {
            private BehaviorSubject<T> subject;
            private IObserver<T> observer;

            public Subscription(BehaviorSubject<T> subject, IObserver<T> observer)
            {
                this.subject = subject;
                this.observer = observer;
            }

            public void Dispose()
            {
                if (observer != null)
                {
                    subject.Unsubscribe(observer);
                    observer = null;
                    subject = null;
                }
            }
        }
    }
}
