/*
 * Wraps a cleanup delegate as a cancelable disposable, reporting itself disposed once it no longer
 * holds the delegate.
 */
using System;

namespace SimpleRx.Disposables
{
    /// <summary>
    /// Runs its action on the first Dispose only; later calls do nothing.
    /// </summary>
    public class AnonymousDisposable : ICancelable
    {
        private Action dispose;

        public AnonymousDisposable(Action dispose)
        {
            if (dispose == null)
            {
                throw new ArgumentNullException("dispose");
            }

            this.dispose = dispose;
        }

        public bool IsDisposed
        {
            get { return dispose == null; }
        }

        public void Dispose()
        {
            var action = dispose;
            if (action != null)
            {
                // The field is cleared before the action runs, so a Dispose called from inside the
                // action, or after the action throws, finds null and does nothing.
                dispose = null;
                action();
            }
        }
    }
}
