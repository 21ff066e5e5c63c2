// Stand-in for UpdaterFilterValuesProvider of the maker's Enterprise.UpdaterPDK library: the values that the
// update servers filter on, the OS from the running system and the target group from the installation.
using System;
using System.Runtime.InteropServices;

namespace Enterprise.UpdaterPDK.AI.Interop
{
    public sealed class UpdaterFilterValuesProvider
    {
        private const uint TargetGroupsCount = 100;

        private readonly Guid _installationIdentifier;

        public UpdaterFilterValuesProvider(Guid installationIdentifier)
        {
            _installationIdentifier = installationIdentifier;
        }

        public string GetOsFilterValue()
        {
            return RuntimeInformation.OSDescription + " " + RuntimeInformation.OSArchitecture;
        }

        public string GetTargetFilterValue()
        {
            return (BitConverter.ToUInt32(_installationIdentifier.ToByteArray(), 0) % TargetGroupsCount).ToString();
        }
    }
}
