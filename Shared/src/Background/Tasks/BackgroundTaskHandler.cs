/*
 * Runs background sync tasks one at a time from a single in-memory queue held by a lazily created
 * singleton. Callers enqueue tasks, or objects that BackgroundTaskFactory turns into tasks. Start
 * launches an async loop that takes the head task and runs Process if the task is ready. On
 * success it calls Complete; on failure it requeues the task at the back; it then waits a short
 * interval. Queue edits are guarded by locker, while the running and stop flags are plain fields
 * read by the loop. Aggressive mode shortens the waits and ignores the offline block, and
 * AwaitCompletion polls until the queue is empty.
 */
using System;
using System.Collections.Generic;
using Shared.Background.Abstracts;
using System.Threading.Tasks;
using System.Linq;
using Shared.Background.Factories;
using Shared.Setup;
using Shared.Delegates;

namespace Shared.Background.Tasks
{
	public class BackgroundTaskHandler
	{
		private object locker = new object();

		static BackgroundTaskHandler instance;
		public static BackgroundTaskHandler Instance
		{
			get
			{
				if ( instance == null )
				{
					instance = new BackgroundTaskHandler();
				}

				return instance;
			}
		}

		public BackgroundTaskHandler()
		{
		}

        static bool stopAwaiting = false;

        /// <summary>
        /// Waits are in milliseconds: 10 after handling a task and 100 when the queue was empty;
        /// when aggressive is on, 10 overrides both.
        /// </summary>
        int intervalAfterTask = 10;
        int intervalAfterNothing = 100;
        int intervalWhenAggressive = 10;

        List<BackgroundTask> queue = new List<BackgroundTask>();

        bool isRunning;

        bool stopTimer;

        public static void Start()
        {
            Instance.start();
        }

        public static void Stop()
        {
            Instance.stop();
        }

        public static void Clear()
        {
            Instance.clear();
        }

        public static async Task Stop(double millisToWait)
        {
            await Instance.stop(millisToWait);
        }

        public static bool IsRunning
        {
            get
            {
                return Instance.isRunning;
            }
        }

        public static bool TasksInQueue
        {
            get
            {
                return Instance.tasksInQueue;
            }
        }

        public static int RemainingTasks
        {
            get
            {
                return Instance.remainingTasks;
            }
        }

        /// <summary>
        /// A null result from the factory is ignored by the overload below.
        /// </summary>
        public static void Enqueue(object obj)
        {
            Enqueue(BackgroundTaskFactory.CreateTask(obj));
        }

        public static void Enqueue(BackgroundTask task)
        {
            if (task == null)
                return;

            Instance.enqueue(task);
        }


		bool aggressive;

        public static bool Aggressive
        {
            get
            {
                return Instance.aggressive;
            }
            set
            {
                Instance.aggressive = value;
            }
        }

        /// <summary>
        /// Switches on aggressive mode, then polls every 100 ms and reports the waiting count
        /// before, during and after the wait. It returns when the queue is empty or StopAwaiting is
        /// called. The count excludes a task that is being processed, because dequeue removes that
        /// task first.
        /// </summary>
        public static async Task AwaitCompletion(Delegates.Delegates.OnCounterChangedDelegate onRemainingChanged = null)
        {
			Aggressive = true;
			stopAwaiting = false;

            onRemainingChanged?.Invoke(RemainingTasks);

            while (TasksInQueue && !stopAwaiting)
			{
				await Task.Delay(100);
                onRemainingChanged?.Invoke(RemainingTasks);
            }

            onRemainingChanged?.Invoke(RemainingTasks);
        }

		public static void StopAwaiting()
		{
			stopAwaiting = true;
		}

        private void start()
        {
		    timer();
        }

        private void stop()
        {
			stopTimer = true;
        }

        private void clear()
        {
			queue.Clear();
        }

        /// <summary>
        /// Requests a stop, then polls every 100 ms until the loop clears isRunning or millisToWait
        /// elapses; for example, 250 allows at most three 100 ms waits.
        /// </summary>
        private async Task stop(double millisToWait)
        {
			stopTimer = true;

			DateTime startedWaitingAt = DateTime.Now;
			while (isRunning && DateTime.Now.Subtract(startedWaitingAt).TotalMilliseconds < millisToWait)
			{
				await Task.Delay(100);
			}
        }

		/// <summary>
		/// A new task with the same Key as a waiting task replaces it and goes to the end, or to
		/// the front if it is High. A requeued task is dropped when a task with the same key is
		/// already waiting, so the newer work wins. Requeued tasks go to the back whatever their
		/// priority. Nothing is added while allowTasksToRun is false, and that check applies to
		/// requeued tasks as well.
		/// </summary>
		private void enqueue(BackgroundTask task, bool requeued = false)
		{
			if (task == null)
				return;

			if (!allowTasksToRun)
				return;

			lock (locker)
			{
				BackgroundTask existing = queue.FirstOrDefault(x => x.Key == task.Key);
				if (existing != null)
				{
					if (requeued)
						return;

					queue.Remove(existing);
				}

				task.EnqueuedAt = DateTime.Now;

				if (task.Priority == Enums.BackgroundTaskPriority.High && !requeued)
				{
					queue.Insert(0, task);
				}
				else
				{
					queue.Add(task);
				}
			}
		}

		/// <summary>
		/// Returns null when the queue is empty.
		/// </summary>
		BackgroundTask dequeue()
		{
			BackgroundTask result = null;
			lock (locker)
			{
				if (tasksInQueue)
				{
					result = queue[0];
					queue.RemoveAt(0);
				}
			}

			return result;
		}

        SettingsReader settingsReader;

        /// <summary>
        /// Aggressive mode always allows tasks. Otherwise tasks are refused only when the app is
        /// offline and the settings say that offline prevents sync. The settings reader is created
        /// on first need and then reused.
        /// </summary>
        bool allowTasksToRun
		{
			get
			{
				if ( aggressive )
				{
					return true;
				}

				if (Settings.Instance.IsOffline)
				{
                    if (settingsReader == null)
                        settingsReader = new SettingsReader(Settings.Instance);

					if (settingsReader.OfflinePreventsSync)
					{
						return false;
					}
				}

				return true;
			}
		}

		bool tasksInQueue
		{
			get
			{
				if ( queue.Count > 0 )
				{
					return true;
				}

				return false;
			}
		}

		int remainingTasks
		{
			get
			{
				return queue.Count;
			}
		}

        /// <summary>
        /// This async void loop is started by Start. A second Start while the loop runs only clears
        /// stopTimer, which cancels a pending stop. The stop flag is checked after each iteration's
        /// work, so the current task finishes first, and the loop exits after one more delay.
        /// </summary>
        async void timer()
        {
			stopTimer = false;

			if (isRunning)
				return;

			isRunning = true;
			while (isRunning)
			{
				int millis = intervalAfterNothing;
				if (tasksInQueue)
				{
					var i = dequeue();
					bool successful = false;

					// A task that is not ready counts as a failure and is requeued at the back, so
					// delayed tasks cycle through the queue until their time arrives.
					if (i.ReadyToProcess)
					{
						successful = await i.Process();
					}

					if (successful)
					{
						i.Complete();
					}
					else
					{
						enqueue(i, true);
					}

					millis = intervalAfterTask;
				}

				if (stopTimer)
				{
					isRunning = false;
				}

				if (aggressive)
				{
					millis = intervalWhenAggressive;
				}

                await Task.Delay(millis);
			}
        }
    }
}
