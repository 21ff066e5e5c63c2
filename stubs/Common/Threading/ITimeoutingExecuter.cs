// Stand-in for ITimeoutingExecuter of the maker's Enterprise.Common library.
using System;

namespace Enterprise.Common.Threading
{
    public interface ITimeoutingExecuter
    {
        T TryExecute<T>(Func<T> func, TimeSpan timeout, Func<T> onTimeout);
    }
}
