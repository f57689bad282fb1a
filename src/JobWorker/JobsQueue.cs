using System.Collections.Generic;

namespace JobWorker
{
    /// <summary>
    /// Jobs to run one after another, in the order they were enqueued; a Worker takes them off as
    /// each finishes.
    /// </summary>
    public class JobsQueue
    {
        private readonly Queue<IJob> jobs = new Queue<IJob>();

        public void Enqueue(IJob job)
        {
            jobs.Enqueue(job);
        }

        public bool Empty
        {
            get { return jobs.Count == 0; }
        }

        /// <summary>
        /// Jobs not yet finished, the one running included.
        /// </summary>
        public int PendingJobs
        {
            get { return jobs.Count; }
        }

        internal IJob Current
        {
            get { return jobs.Peek(); }
        }

        internal void RemoveCurrent()
        {
            jobs.Dequeue();
        }
    }
}
