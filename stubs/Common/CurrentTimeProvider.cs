// Stand-in for CurrentTimeProvider of the maker's Enterprise.Common library.
using System;

namespace Enterprise.Common
{
    public sealed class CurrentTimeProvider
    {
        public DateTime UtcNow
        {
            get { return DateTime.UtcNow; }
        }
    }
}
