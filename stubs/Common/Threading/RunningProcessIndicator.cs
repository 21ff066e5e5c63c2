// Stand-in for RunningProcessIndicator of the maker's Enterprise.Common library: a named system mutex held while a process runs.
using System;
using System.Threading;

namespace Enterprise.Common.Threading
{
    public sealed class RunningProcessIndicator : IDisposable
    {
        private readonly Mutex _mutex;
        private readonly bool _isOwned;

        public RunningProcessIndicator(string name)
        {
            _mutex = new Mutex(false, name);
            _isOwned = TryAcquire(_mutex);
        }

        public static bool IsRunning(string name)
        {
            if (!Mutex.TryOpenExisting(name, out Mutex mutex))
            {
                return false;
            }

            using (mutex)
            {
                if (!TryAcquire(mutex))
                {
                    return true;
                }
                mutex.ReleaseMutex();
                return false;
            }
        }

        public void Dispose()
        {
            if (_isOwned)
            {
                _mutex.ReleaseMutex();
            }
            _mutex.Dispose();
        }

        private static bool TryAcquire(Mutex mutex)
        {
            try
            {
                return mutex.WaitOne(0);
            }
            catch (AbandonedMutexException)
            {
                return true;
            }
        }
    }
}
