/*
 * Disposable that also reports whether it has already been disposed.
 */
using System;

namespace SimpleRx
{
    public interface ICancelable : IDisposable
    {
        bool IsDisposed { get; }
    }
}
