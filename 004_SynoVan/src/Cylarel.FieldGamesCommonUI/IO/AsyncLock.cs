/*
 * Gives async code mutual exclusion: LockAsync yields a Releaser whose Dispose returns the single
 * slot of a one-count AsyncSemaphore, so callers use it in a using block around the awaited lock.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cylarel.FieldGamesCommonUI.IO
{
    public class AsyncLock
    {
        private readonly AsyncSemaphore m_semaphore;
        private readonly Task<Releaser> m_releaser;

        public AsyncLock()
        {
            m_semaphore = new AsyncSemaphore(1);
            // One cached completed task is reused whenever the lock is free, so an uncontended
            // LockAsync allocates no new task.
            m_releaser = Task.FromResult(new Releaser(this));
        }

        public Task<Releaser> LockAsync()
        {
            var wait = m_semaphore.WaitAsync();
            // When the wait is still pending, the continuation builds the Releaser synchronously
            // as soon as the previous holder releases.
            return wait.IsCompleted ?
                m_releaser :
                wait.ContinueWith((_, state) => new Releaser((AsyncLock)state),
                    this, CancellationToken.None,
                    TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        public struct Releaser : IDisposable
        {
            private readonly AsyncLock m_toRelease;

            internal Releaser(AsyncLock toRelease) { m_toRelease = toRelease; }

            public void Dispose()
            {
                // A default Releaser holds null, and disposing it releases nothing.
                if (m_toRelease != null)
                    m_toRelease.m_semaphore.Release();
            }
        }
    }
}
