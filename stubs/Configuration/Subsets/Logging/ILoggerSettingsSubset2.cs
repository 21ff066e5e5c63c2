// Stand-in for ILoggerSettingsSubset2 of the maker's Enterprise.Configuration library.
using System.Collections.Generic;

namespace Enterprise.Configuration.Subsets.Logging
{
    public interface ILoggerSettingsSubset2
    {
        ICollection<string> MaximumLoggingEnabledComponents { get; }
    }
}
