// Stand-in for ThreadPooledJobExecuter of the maker's Enterprise.Common library.
using System;
using System.Threading.Tasks;

namespace Enterprise.Common.Threading
{
    public sealed class ThreadPooledJobExecuter
    {
        public Task<T> Execute<T>(Func<T> job)
        {
            return Task.Run(job);
        }
    }
}
