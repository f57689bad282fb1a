/*
 * Scheduler with a current time that runs an action with state either without a due time, after a
 * relative delay, or at an absolute time. Each of these calls returns an IDisposable.
 */
using System;

namespace SimpleRx.Concurrency
{
    public interface IScheduler
    {
        DateTimeOffset Now { get; }
        IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action);
        IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action);
        IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action);
    }
}
