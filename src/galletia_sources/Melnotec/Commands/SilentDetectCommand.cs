/*
 * Implements the silentdetect command, which turns the antiphishing silent-detect setting on or
 * off, or reports it, through the injected configuration manager. ValidateParameters accepts only
 * five shapes of input, and InternalExecute then switches on the first positional item alone. On
 * and off write the flag through Modify and return Ok, while check reads it through Load and
 * returns ModeIsOn or ModeIsOff.
 */
namespace Enterprise.Melnotec.Commands
{
    using System;
    using System.Linq;

    using Enterprise.Common;
    using Enterprise.Common.ExtensionAlgorithms;
    using Enterprise.Configuration;
    using Enterprise.Configuration.Subsets.Miscellaneous;
    using Enterprise.Melnotec.Implementation;

    public sealed class SilentDetectCommand : MelnotecCommandBase
    {
        private readonly IConfigurationManager _configurationManager;

        public SilentDetectCommand(IConfigurationManager configurationManager)
            : base()
        {
            _configurationManager = configurationManager;
        }

        protected override void ValidateParameters(CommandLineParameters parameters)
        {
            // The mode must be the only positional item. With zero or two items every mode check
            // below is false, and the && also keeps Single() in the predicate from running on a
            // wrong count.
            var isModificationWithoutParameters = parameters.Items.Count == 1;
            var singleItemEqualsMode = new Predicate<string>(modeToCheck => parameters.Items.Single().EqualsIgnoreCase(modeToCheck));
            var isOn = isModificationWithoutParameters && singleItemEqualsMode(CommandLineConstants.ModeOn);
            var isOff = isModificationWithoutParameters && singleItemEqualsMode(CommandLineConstants.ModeOff);
            var isCheck = isModificationWithoutParameters && singleItemEqualsMode(CommandLineConstants.ModeCheck);
            // True only when exactly one key is present and it is the antiphishing component key.
            // Despite its name, the checks below reuse it for off and check as well as for on.
            var isOnWithApParameter = (parameters.Keys.Count == 1) && parameters.Keys.Keys.Single().EqualsIgnoreCase(CommandLineConstants.FlagScanAp);
            var isWithoutAdditionalParameters = !parameters.Keys.Any();
            var isOnCorrectSyntax = isOn && isOnWithApParameter;
            var isOffCorrectSyntax = isOff && isOnWithApParameter;
            var isOffWithoutParameters = isOff && isWithoutAdditionalParameters;
            var isCheckWithCorrectParam = isCheck && isOnWithApParameter;
            var isCheckWithoutParameters = isCheck && isWithoutAdditionalParameters;
            // Accepted shapes are on with /ap, and off or check either with /ap or with no keys.
            // For example, 'silentdetect on' has no keys, so isOnCorrectSyntax is false and the
            // guard throws, while 'silentdetect off' passes through isOffWithoutParameters.
            var isValidSyntax = isOnCorrectSyntax ||
                                    isOffCorrectSyntax  ||
                                    isOffWithoutParameters ||
                                    isCheckWithCorrectParam ||
                                    isCheckWithoutParameters;
            Guard.CheckTrue<ArgumentException>(isValidSyntax, () =>
                new ArgumentException(
                    @"Valid silentdetect command syntaxes includes:
	""on"" with component (currently supported only ""/ap""), 
	""off"" with or without component specification,
	""check"" with or without component specification."));
        }

        protected override MelnotecCommandResult InternalExecute(CommandLineParameters parameters)
        {
            var modifier = parameters.Items.First();
            // Matching ignores case because the modifier is lowercased and the constants are
            // lowercase. The /ap key is not read here, so on and off act only on the antiphishing
            // setting.
            switch (modifier.ToLowerInvariant())
            {
                case CommandLineConstants.ModeOn:
                case CommandLineConstants.ModeOff:
                    // On and off share one branch, and the flag written is true only for on, so
                    // 'OFF' writes false.
                    SwitchAntiphishingSilentDetectMode(modifier.EqualsIgnoreCase(CommandLineConstants.ModeOn));
                    break;
                case CommandLineConstants.ModeCheck:
                    return CheckSilentDetectStatuses();
                default:
                    // Validation admits only on, off and check, so this branch catches input that
                    // did not pass through it.
                    throw new ArgumentException($"Unknown silent detect command modifier '{modifier}'.");
            }
            return new MelnotecCommandResult(ResultCode.Ok);
        }

        private MelnotecCommandResult CheckSilentDetectStatuses()
        {
            var settings = _configurationManager.Load<IDebuggingSettings>();
            // Returns ModeIsOn (9) or ModeIsOff (10) rather than Ok, so the result code carries
            // the state as well as the console line.
            if (settings.IsAntiPhishingSilentDetectEnabled)
            {
                Console.WriteLine("Antiphishing silent detect enabled");
                return new MelnotecCommandResult(ResultCode.ModeIsOn);
            }
            Console.WriteLine("Antiphishing silent detect disabled");
            return new MelnotecCommandResult(ResultCode.ModeIsOff);
        }

        private void SwitchAntiphishingSilentDetectMode(bool isEnabled)
        {
            // The value is set unconditionally, so repeating on or off writes the same value
            // again.
            _configurationManager.Modify<IDebuggingSettings>(settings => settings.IsAntiPhishingSilentDetectEnabled = isEnabled);
        }
    }
}
