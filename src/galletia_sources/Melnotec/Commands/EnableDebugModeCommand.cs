/*
 * Passes the shared configuration manager to its base and adds nothing else.
 */
using Enterprise.Configuration;

namespace Enterprise.Melnotec.Commands
{
    public sealed class EnableDebugModeCommand : PostInstallationConfigurationCommandBase
    {
        public EnableDebugModeCommand(IConfigurationManager configurationManager)
            : base(configurationManager)
        {
        }
    }
}
