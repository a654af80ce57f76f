// Stand-in for the maker's shared library (JalraLia.NET.Common): an awaitable semaphore and a lock
// released by Dispose.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace JalraLia.NET.Common.Utils
{
    public class AsyncSemaphore
    {
        private readonly SemaphoreSlim _semaphore;

        public AsyncSemaphore(int initialCount)
        {
            _semaphore = new SemaphoreSlim(initialCount);
        }

        public Task WaitAsync()
        {
            return _semaphore.WaitAsync();
        }

        public void Release()
        {
            _semaphore.Release();
        }
    }

    public class AsyncLock
    {
        private readonly AsyncSemaphore _semaphore;

        public AsyncLock(AsyncSemaphore semaphore)
        {
            _semaphore = semaphore;
        }

        public async Task<IDisposable> LockAsync()
        {
            await _semaphore.WaitAsync();
            return new Releaser(_semaphore);
        }

        private sealed class Releaser : IDisposable
        {
            private AsyncSemaphore _semaphore;

            public Releaser(AsyncSemaphore semaphore)
            {
                _semaphore = semaphore;
            }

            public void Dispose()
            {
                Interlocked.Exchange(ref _semaphore, null)?.Release();
            }
        }
    }
}
