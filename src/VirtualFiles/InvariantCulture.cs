/*
 * Switches the current thread's culture to the invariant culture while the object lives and
 * restores the previous culture on Dispose, for use as a using block around culture-sensitive
 * formatting or parsing.
 */
using System;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace VirtualFiles
{
    internal class InvariantCulture : IDisposable
    {
        private CultureInfo previousCulture;

        public InvariantCulture()
        {
            this.previousCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = previousCulture;
        }
    }
}
