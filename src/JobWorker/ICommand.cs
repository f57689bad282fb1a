using UnityEngine;

namespace JobWorker
{
    // Public interface, for commands so they can be easily asserted to be complete
    public interface ICommand : IJob
    {
        Status Status { get; }
    }

    // Public interface for commands and jobs both
    public interface IJob
    {
        void Begin();
        bool Step(); // return true if "complete"
        bool Finished { get; }
    }

    // public Status enumerator showing status of each command
    public enum Status
    {
        /// <summary>
        /// Running is zero, so an unset Status reads as still running.
        /// </summary>
        Running,
        Success,
        Failure
    }
}
