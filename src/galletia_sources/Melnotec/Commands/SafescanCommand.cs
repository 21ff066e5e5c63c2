/*
 * Turns a safe-scan setting on or off, or reports it, based on one case-insensitive item: on, off
 * or check. The setting is part of the debugging settings, which are loaded and modified through
 * the configuration manager. Changing the setting returns UpdateNeedReboot, while setting the
 * value it already has returns Ok. Only the check form refuses a break.
 */
using System;
using System.Linq;

using Enterprise.Common;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets.Miscellaneous;
using Enterprise.Melnotec.Implementation;

namespace Enterprise.Melnotec.Commands
{
    public class SafescanCommand : MelnotecCommandBase
    {
        private const string OnKeyName = "on";
        private const string OffKeyName = "off";
        private const string CheckKeyName = "check";

        private readonly IConfigurationManager _configurationManager;

        public SafescanCommand(IConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager;
        }

        protected override bool IsBreakable(CommandLineParameters parameters)
        {
            // Returns false only for check, so Break does nothing while the setting is being read.
            return GetSingleItem(parameters) != CheckKeyName;
        }

        protected override void ValidateParameters(CommandLineParameters parameters)
        {
            // Any key at all is rejected; the modifier must be given as an item.
            Guard.CheckFalse<ArgumentException>(
                parameters.Keys.Any(),
                () => new ArgumentException("Safescan command doesn't support any keys."));
            parameters.CheckDoesNotContainMutuallyExclusiveItems(OnKeyName,
                                                                 OffKeyName,
                                                                 CheckKeyName);
            string modifier = GetSingleItem(parameters);
            // The item is lowercased first, so ON or Off also pass this test.
            if (modifier != OnKeyName && modifier != OffKeyName && modifier != CheckKeyName)
            {
                throw new ArgumentException(
                    "Specified unknown Safescan command modifier '" + modifier + "'.");
            }
        }

        protected override MelnotecCommandResult InternalExecute(CommandLineParameters parameters)
        {
            string modifier = GetSingleItem(parameters);
            switch (modifier)
            {
                case OnKeyName:
                case OffKeyName:
                    return SetSafeScanMode(modifier == OnKeyName);
                case CheckKeyName:
                    return GetSafeScanMode();
                default:
                    throw new InvalidEnumValueException(modifier);
            }
        }

        private MelnotecCommandResult SetSafeScanMode(bool safeScanEnabled)
        {
            // Writing is skipped when the value already matches; for example, on while it is
            // already on returns Ok without touching the configuration.
            if (_configurationManager.Load<IDebuggingSettings>().IsSafeScanModeEnabled == safeScanEnabled)
            {
                return new MelnotecCommandResult(ResultCode.Ok);
            }
            _configurationManager.Modify<IDebuggingSettings>(
                debuggingSettings => debuggingSettings.IsSafeScanModeEnabled = safeScanEnabled);

            // Only an actual change reports that a reboot is needed.
            return new MelnotecCommandResult(ResultCode.UpdateNeedReboot);
        }

        private MelnotecCommandResult GetSafeScanMode()
        {
            if (_configurationManager.Load<IDebuggingSettings>().IsSafeScanModeEnabled)
            {
                return new MelnotecCommandResult(ResultCode.ModeIsOn);
            }
            return new MelnotecCommandResult(ResultCode.ModeIsOff);
        }

        private static string GetSingleItem(CommandLineParameters parameters)
        {
            // Single throws when there are zero or several items, so every caller needs exactly
            // one item.
            return parameters.Items.Single().ToLowerInvariant();
        }
    }
}
