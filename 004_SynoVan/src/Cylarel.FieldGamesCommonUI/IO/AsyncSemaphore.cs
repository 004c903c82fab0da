/*
 * Counting semaphore for async callers. WaitAsync takes a unit at once or queues a pending task,
 * and Release hands its unit straight to the oldest waiter in FIFO order or, with no waiter, adds
 * it back to the count.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cylarel.FieldGamesCommonUI.IO
{
    public class AsyncSemaphore
    {
        /// <summary>
        /// The count stays zero while waiters are queued, because Release increments it only when
        /// the queue is empty.
        /// </summary>
        private int m_currentCount;
        private readonly Queue<TaskCompletionSource<bool>> m_waiters = new Queue<TaskCompletionSource<bool>>();
        private static readonly Task CompletedTask = Task.FromResult(true);

        public AsyncSemaphore(int initialCount)
        {
            if (initialCount < 0) throw new ArgumentOutOfRangeException("initialCount");
            m_currentCount = initialCount;
        }

        public Task WaitAsync()
        {
            lock (m_waiters)
            {
                if (m_currentCount > 0)
                {
                    --m_currentCount;
                    // A single shared completed task serves every immediate acquisition.
                    return CompletedTask;
                }
                else
                {
                    var waiter = new TaskCompletionSource<bool>();
                    m_waiters.Enqueue(waiter);
                    return waiter.Task;
                }
            }
        }

        public void Release()
        {
            TaskCompletionSource<bool> toRelease = null;
            // Example: with count 0 and two queued waiters, the first Release completes the
            // earlier waiter and leaves the count at 0, and the second completes the other waiter.
            lock (m_waiters)
                if (m_waiters.Count > 0)
                    toRelease = m_waiters.Dequeue();
                else
                    ++m_currentCount;
            // Complete outside of the lock so we don't call unknown code inside the lock.
            if (toRelease != null)
                toRelease.SetResult(true);
        }
    }
}
