// Stand-in for TimeoutingExecuter of the maker's Enterprise.Common library.
using System;
using System.Threading.Tasks;

namespace Enterprise.Common.Threading
{
    public sealed class TimeoutingExecuter : ITimeoutingExecuter
    {
        private readonly ThreadPooledJobExecuter _jobExecuter;
        private readonly CurrentTimeProvider _currentTimeProvider;

        public TimeoutingExecuter(ThreadPooledJobExecuter jobExecuter, CurrentTimeProvider currentTimeProvider)
        {
            _jobExecuter = jobExecuter;
            _currentTimeProvider = currentTimeProvider;
        }

        public T TryExecute<T>(Func<T> func, TimeSpan timeout, Func<T> onTimeout)
        {
            DateTime deadline = _currentTimeProvider.UtcNow + timeout;
            Task<T> job = _jobExecuter.Execute(func);
            while (!job.IsCompleted)
            {
                TimeSpan remaining = deadline - _currentTimeProvider.UtcNow;
                if (remaining <= TimeSpan.Zero)
                {
                    return onTimeout();
                }
                ((IAsyncResult)job).AsyncWaitHandle.WaitOne(remaining);
            }
            return job.GetAwaiter().GetResult();
        }
    }
}
