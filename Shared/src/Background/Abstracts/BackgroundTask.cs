/*
 * Base contract for queued sync work: the handler deduplicates by Key, places tasks by Priority,
 * runs Process only when ReadyToProcess is true, and calls Complete only after Process returns
 * true; a false result sends the task back to the queue.
 */
using System;
using Shared.Background.Enums;
using System.Threading.Tasks;
using Shared.Setup;

namespace Shared.Background.Abstracts
{
    public abstract class BackgroundTask
    {
		public Settings settings;

        /// <summary>
        /// Set by the handler each time the task is enqueued, including requeues.
        /// </summary>
        public DateTime EnqueuedAt { get; set; }
        public DateTime CreatedAt { get; set; }

		protected BackgroundTask()
        {
        }

        public abstract string Key { get; }
        public abstract BackgroundTaskPriority Priority { get; }

        public abstract Task<bool> Process();
        public abstract void Complete();
        public abstract bool ReadyToProcess { get; }
    }
}
