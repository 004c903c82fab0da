/*
 * Awaitable struct that returns itself from GetAwaiter. With a null scheduler it is already
 * complete and the code after await runs inline; otherwise OnCompleted queues the continuation as
 * a task on the given scheduler. GetResult throws if the captured token was cancelled, so
 * cancellation is observed after the switch.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Cylarel.FieldGamesCommonUI.IO
{
    /// <summary>
    /// An awaiter for changing the current task scheduler.
    /// </summary>
    public struct TaskSchedulerAwaiter : INotifyCompletion
    {
        private TaskScheduler taskScheduler;
        private CancellationToken cancellationToken;

        public TaskSchedulerAwaiter(TaskScheduler taskScheduler, CancellationToken cancellationToken)
        {
            this.taskScheduler = taskScheduler;
            this.cancellationToken = cancellationToken;
        }

        public TaskSchedulerAwaiter GetAwaiter()
        {
            return this;
        }

        public bool IsCompleted { get { return taskScheduler == null; } }

        public void OnCompleted(Action continuation)
        {
            if (taskScheduler == null)
            {
                throw new InvalidOperationException("IsCompleted is true, so this is unexpected.");
            }

            // CancellationToken.None makes the continuation always run, and cancellation surfaces
            // only through GetResult.
            Task.Factory.StartNew(continuation, CancellationToken.None, TaskCreationOptions.None, taskScheduler);
        }

        public void GetResult()
        {
            cancellationToken.ThrowIfCancellationRequested();
        }
    }
}
