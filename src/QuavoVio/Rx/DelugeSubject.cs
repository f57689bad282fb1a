/*
 * A subject that keeps every value it receives and replays that whole history, in order, to each
 * new subscriber before it gets live values. All state is guarded by _gate. Adding or removing an
 * observer stores a replacement list, so OnNext can take a snapshot under the lock and call
 * observers outside it. After Dispose, OnNext and Subscribe throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;

using SimpleRx;
using SimpleRx.Subjects;

namespace QuavoVio.Rx {
    public sealed class DelugeSubject<T> : IDisposable, SimpleRx.IObserver<T>, ISubject<T> {
        private readonly object _gate = new object();

        private ImmutableList<SimpleRx.IObserver<T>> _observers;
        private List<T> _values;
        private bool _isDisposed;


        public DelugeSubject() {
            _observers = new ImmutableList<SimpleRx.IObserver<T>>();
            _values = new List<T>();
        }


        public bool HasObservers {
            get {
                // The field is read once into a local so that a concurrent Dispose nulling it
                // cannot break the check; the result is false after disposal.
                var observers = _observers;
                return observers != null && observers.Data.Length > 0;
            }
        }

        public void OnNext(T value) {
            SimpleRx.IObserver<T>[] observers = null;

            lock (_gate) {
                CheckDisposed();

                // The value is stored before the snapshot is taken, so a subscriber that joins
                // after the lock is released receives it once, through replay.
                _values.Add(value);
                observers = _observers.Data;
            }

            if (observers != null) {
                foreach (var observer in observers) {
                    observer.OnNext(value);
                }
            }
        }

        public IDisposable Subscribe(SimpleRx.IObserver<T> observer) {
            if (observer == null) {
                throw new ArgumentNullException("observer");
            }

            lock (_gate) {
                CheckDisposed();
                _observers = _observers.Add(observer);
                // Replay runs while the lock is held, so no other thread's OnNext can record a
                // value between this observer being added and its history finishing.
                for (int i = 0; i < _values.Count; i++) {
                    observer.OnNext(_values[i]);
                }

                return new Subscription(this, observer);    
            }
        }

        private void CheckDisposed() {
            if(_isDisposed) {
                throw new ObjectDisposedException(String.Empty);
            }
        }

        public void Dispose() {
            lock (_gate) {
                _isDisposed = true;
                _observers = null;
                _values = null;
            }
        }

        private class Subscription : IDisposable {
            private readonly DelugeSubject<T> _subject;
            private SimpleRx.IObserver<T> _observer;

            public Subscription(DelugeSubject<T> subject, SimpleRx.IObserver<T> observer) {
                _subject = subject;
                _observer = observer;
            }

            public void Dispose() {
                // The test is repeated inside the lock, so disposing twice, or after the subject
                // is disposed, does nothing.
                if (_observer != null) {
                    lock (_subject._gate) {
                        if (!_subject._isDisposed && _observer != null) {
                            _subject._observers = _subject._observers.Remove(_observer);
                            _observer = null;
                        }
                    }
                }
            }
        }
    }
}
