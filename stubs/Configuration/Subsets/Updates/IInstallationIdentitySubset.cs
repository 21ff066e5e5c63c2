// Stand-in for IInstallationIdentitySubset of the maker's Enterprise.Configuration library.
using System;

namespace Enterprise.Configuration.Subsets.Updates
{
    public interface IInstallationIdentitySubset
    {
        Guid InstallationIdentifier { get; }
    }
}
