using System;

namespace SimpleRx.Disposables
{
    public static class Disposable
    {
        /// <summary>
        /// A disposable that runs the action once, when first disposed.
        /// </summary>
        public static IDisposable Create(Action dispose)
        {
            return new AnonymousDisposable(dispose);
        }
    }
}
