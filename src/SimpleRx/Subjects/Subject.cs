using System;

namespace SimpleRx.Subjects
{
    /// <summary>
    /// Plain subject: each value goes to the observers subscribed at the moment it is sent; nothing
    /// is stored or replayed.
    /// </summary>
    public class Subject<T> : ISubject<T>, IDisposable
    {
        private readonly object gate = new object();
        private ImmutableList<IObserver<T>> observers = new ImmutableList<IObserver<T>>();
        private bool isDisposed;

        public bool HasObservers
        {
            get
            {
                var current = observers;
                return current != null && current.Data.Length > 0;
            }
        }

        public virtual void OnNext(T value)
        {
            IObserver<T>[] current;
            lock (gate)
            {
                CheckDisposed();
                // A snapshot, so an observer that subscribes or unsubscribes while being told
                // changes only later sends.
                current = observers.Data;
            }

            foreach (var observer in current)
            {
                observer.OnNext(value);
            }
        }

        public virtual IDisposable Subscribe(IObserver<T> observer)
        {
            if (observer == null)
            {
                throw new ArgumentNullException("observer");
            }

            lock (gate)
            {
                CheckDisposed();
                observers = observers.Add(observer);
            }

            return new Subscription(this, observer);
        }

        /// <summary>
        /// After Dispose, OnNext and Subscribe throw ObjectDisposedException.
        /// </summary>
        public void Dispose()
        {
            lock (gate)
            {
                isDisposed = true;
                observers = null;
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
            private Subject<T> subject;
            private IObserver<T> observer;

            public Subscription(Subject<T> subject, IObserver<T> observer)
            {
                this.subject = subject;
                this.observer = observer;
            }

            /// <summary>
            /// A second Dispose does nothing.
            /// </summary>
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
