using System;

namespace SimpleRx
{
    /// <summary>
    /// Observer made from a delegate: each OnNext calls it with the value.
    /// </summary>
    public class AnonymousObserver<T> : IObserver<T>
    {
        private readonly Action<T> onNext;

        public AnonymousObserver(Action<T> onNext)
        {
            if (onNext == null)
            {
                throw new ArgumentNullException("onNext");
            }

            this.onNext = onNext;
        }

        public void OnNext(T next)
        {
            onNext(next);
        }
    }
}
