/*
 * Base for commands that accept no keys and no items. When run, it switches the debugging settings
 * into debug mode with safe scan off and all compliance categories used, then reports that a
 * reboot is needed.
 */
using System;
using System.Linq;
using Enterprise.Common;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets.Miscellaneous;
using Enterprise.Melnotec.Implementation;

namespace Enterprise.Melnotec.Commands
{
    public abstract class PostInstallationConfigurationCommandBase : MelnotecCommandBase
    {
        /// <summary>
        /// Both base flags are off, which by the parameter names DumpsCommand forwards means no
        /// service restart and no timeout-as-failure on break.
        /// </summary>
        protected PostInstallationConfigurationCommandBase(IConfigurationManager configurationManager) : base(false, false)
        {
            ConfigurationManager = configurationManager;
        }

        protected IConfigurationManager ConfigurationManager { get; }

        protected override void ValidateParameters(CommandLineParameters parameters)
        {
            Guard.CheckFalse<ArgumentException>(
                parameters.Keys.Any(),
                () => new ArgumentException("DebugSetup command doesn't support any keys"));
            
            Guard.CheckFalse<ArgumentException>(
                parameters.Items.Any(),
                () => new ArgumentException("DebugSetup command doesn't support any modifiers"));
        }

        protected override MelnotecCommandResult InternalExecute(CommandLineParameters parameters)
        {
            // All three settings are set inside one Modify callback rather than through separate
            // calls.
            ConfigurationManager.Modify<IDebuggingSettings>(debuggingSettings =>
            {
                debuggingSettings.IsDebugModeEnabled = true;
                debuggingSettings.IsSafeScanModeEnabled = false;
                debuggingSettings.IsAllComplianceCategoriesShouldBeUsed = true;
            });
            return new MelnotecCommandResult(ResultCode.UpdateNeedReboot);
        }
    }
}
