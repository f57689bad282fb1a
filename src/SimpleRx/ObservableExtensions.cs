using System;

namespace SimpleRx
{
    public static class ObservableExtensions
    {
        /// <summary>
        /// Subscribes a delegate, as in source.Subscribe(value => ...); the result ends the
        /// subscription when disposed.
        /// </summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            return source.Subscribe(new AnonymousObserver<T>(onNext));
        }
    }
}
