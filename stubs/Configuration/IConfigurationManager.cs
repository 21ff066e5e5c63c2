// Stand-in for IConfigurationManager of the maker's Enterprise.Configuration library.
using System;

namespace Enterprise.Configuration
{
    public interface IConfigurationManager : IConfigurationLoader
    {
        void Modify<T>(Action<T> modification);
    }
}
