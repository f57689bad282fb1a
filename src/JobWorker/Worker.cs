using System.Collections.Generic;
using UnityEngine;

namespace JobWorker
{
    /// <summary>
    /// Runs queued jobs a little each frame: queues are worked in the order they were added, and
    /// the jobs of a queue one at a time. A job is begun in one frame and stepped once per frame
    /// after that until Step returns true or it reports Finished.
    /// </summary>
    public class Worker : MonoBehaviour
    {
        private readonly List<JobsQueue> queues = new List<JobsQueue>();
        private bool currentBegun = false;

        public void AddJobsQueue(JobsQueue queue)
        {
            if (!queue.Empty)
            {
                queues.Add(queue);
            }
        }

        public bool HasJobsPending
        {
            get { return PendingJobs > 0; }
        }

        /// <summary>
        /// Jobs not yet finished in every queue, those running included.
        /// </summary>
        public int PendingJobs
        {
            get
            {
                int pending = 0;
                foreach (var queue in queues)
                {
                    pending += queue.PendingJobs;
                }
                return pending;
            }
        }

        /// <summary>
        /// Runs every pending job to its end now, without waiting for frames.
        /// </summary>
        public void FlushJobs()
        {
            while (HasJobsPending)
            {
                Advance();
            }
        }

        private void Update()
        {
            if (HasJobsPending)
            {
                Advance();
            }
        }

        /// <summary>
        /// Begins the current job, or steps it when already begun; a finished job leaves its
        /// queue and an emptied queue leaves the worker.
        /// </summary>
        private void Advance()
        {
            var queue = queues[0];
            var job = queue.Current;
            bool done;
            if (!currentBegun)
            {
                currentBegun = true;
                job.Begin();
                done = job.Finished;
            }
            else
            {
                done = job.Step() || job.Finished;
            }

            if (done)
            {
                queue.RemoveCurrent();
                currentBegun = false;
                if (queue.Empty)
                {
                    queues.Remove(queue);
                }
            }
        }
    }
}
