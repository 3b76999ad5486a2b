/*
 * Gives asynchronous code mutual exclusion through a one-slot SemaphoreSlim: callers await
 * LockAsync in a using statement, and disposing the returned Releaser frees the slot. It is not
 * reentrant.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuasaLio.DAL
{
    public class AsyncLock
    {
        private readonly SemaphoreSlim m_semaphore;
        private readonly Task<Releaser> m_releaser;

        public AsyncLock()
        {
            m_semaphore = new SemaphoreSlim(1);
            m_releaser = Task.FromResult(new Releaser(this));
        }

        public Task<Releaser> LockAsync()
        {
            var wait = m_semaphore.WaitAsync();
            // A free semaphore completes the wait at once, so the cached task is reused; otherwise
            // a Releaser is made only after the slot is acquired.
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
                // A default Releaser holds no lock and releases nothing.
                if (m_toRelease != null)
                    m_toRelease.m_semaphore.Release();
            }
        }
    }
}
