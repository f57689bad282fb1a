using System;

namespace SimpleRx
{
    /// <summary>
    /// This is SimpleRx's own interface, not System.IObservable, and it takes SimpleRx's IObserver.
    /// </summary>
    public interface IObservable<T>
    {
        // this method returns disposable that can be used to cancel the subscription.
        IDisposable Subscribe(IObserver<T> observer);
    }
}
