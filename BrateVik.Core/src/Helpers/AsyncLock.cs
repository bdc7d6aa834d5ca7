/*
 * An awaitable lock over a SemaphoreSlim whose counts the caller sets; with (1, 1) it admits one
 * holder at a time. LockAsync waits for a slot and returns a releaser, and disposing that releaser
 * gives the slot back, so a using block bounds the hold.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrateVik.Core.Helpers
{
    /// <summary>
    /// A lock that can be awaited; disposing what LockAsync returns releases it.
    /// </summary>
    public class AsyncLock
    {
        private readonly SemaphoreSlim semaphore;

        public AsyncLock(int initial, int max)
        {
            semaphore = new SemaphoreSlim(initial, max);
        }

        public async Task<IDisposable> LockAsync()
        {
            await semaphore.WaitAsync();
            return new Releaser(semaphore);
        }

        private class Releaser : IDisposable
        {
            private SemaphoreSlim semaphore;

            public Releaser(SemaphoreSlim semaphore)
            {
                this.semaphore = semaphore;
            }

            public void Dispose()
            {
                // Clearing the field after the release makes a second Dispose do nothing, so one
                // acquisition is not released twice.
                semaphore?.Release();
                semaphore = null;
            }
        }
    }
}
