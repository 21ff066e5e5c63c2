/*
 * Base for the traces command, which switches verbose logging on or off for a set of components
 * supplied by the subclass, deletes trace files, or copies them to a folder. ValidateParameters
 * admits no keys and one of four modifiers as the first positional item. ExecuteCommand dispatches
 * on that modifier, and InternalExecute then sleeps for the number of seconds given to the
 * constructor, after on or off only. Logging changes go through the configuration manager, while
 * clear and copyto call LogsFolderHelper directly.
 */
namespace Enterprise.Melnotec.Commands
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;

    using Enterprise.Common;
    using Enterprise.Configuration;
    using Enterprise.Configuration.Subsets.Logging;
    using Enterprise.Melnotec.Implementation;

    public abstract class TracesCommandBase : MelnotecCommandBase
    {
        private readonly IConfigurationManager _configurationManager;
        /// <summary>
        /// Number of seconds to block after on or off. The default of 0 means no meaningful wait.
        /// </summary>
        private readonly int _logsRotationTimeoutInSeconds;

        protected TracesCommandBase(IConfigurationManager configurationManager, int logsRotationTimeoutInSeconds = 0)
            : base()
        {
            _configurationManager = configurationManager;
            _logsRotationTimeoutInSeconds = logsRotationTimeoutInSeconds;
        }

        /// <summary>
        /// Supplies the component ids that on enables. It is called only when enabling, inside the
        /// configuration Modify callback.
        /// </summary>
        protected abstract IEnumerable<string> GetComponentIds();

        protected override void ValidateParameters(CommandLineParameters parameters)
        {
            Guard.CheckFalse<ArgumentException>(parameters.Keys.Any(), () =>
                new ArgumentException("Traces command doesn't support any keys."));

            // Modifiers are lowercased before comparison, so 'ON' and 'on' are equal. Copyto is
            // taken here as a positional item, not a key, because keys were already rejected
            // above.
            var modifier = parameters.Items.First().ToLowerInvariant();
            if ((modifier != CommandLineConstants.FlagOn) &&
                (modifier != CommandLineConstants.FlagOff) &&
                (modifier != CommandLineConstants.FlagClear) &&
                (modifier != CommandLineConstants.KeyCopyTo))
            {
                throw new ArgumentException($"Specified unknown traces command modifier '{modifier}'.");
            }

            // On, off and clear must be the only item, and the next guard requires copyto to have
            // exactly two items. For example, 'traces copyto <folder>' gives Items of the modifier
            // and the folder, count 2, and passes both guards, while 'traces on x' fails here.
            Guard.CheckTrue<ArgumentException>(
                (parameters.Items.Count == 1) || (modifier == CommandLineConstants.KeyCopyTo),
                () => new ArgumentException($"Modifiers ({CommandLineConstants.FlagOn}|{CommandLineConstants.FlagOff}|{CommandLineConstants.FlagClear}) have no parameters."));

            Guard.CheckTrue<ArgumentException>(
                (parameters.Items.Count == 2) || (modifier != CommandLineConstants.KeyCopyTo),
                () => new ArgumentException($"Modifier {CommandLineConstants.KeyCopyTo} should have one and only one parameter <destination path>."));
        }

        protected override MelnotecCommandResult InternalExecute(CommandLineParameters parameters)
        {
            var result = ExecuteCommand(parameters);

            // The wait comes after execution and only for on and off. Clear and copyto return at
            // once, and an exception from ExecuteCommand skips the wait.
            if (NeedToWaitAfterCommandExecute(parameters))
            {
                Thread.Sleep(TimeSpan.FromSeconds(_logsRotationTimeoutInSeconds));
            }

            return result;
        }

        private MelnotecCommandResult ExecuteCommand(CommandLineParameters parameters)
        {
            var modifier = parameters.Items.First().ToLowerInvariant();
            switch (modifier)
            {
                case CommandLineConstants.FlagOn:
                    SetLoggingModeForAllComponents(doEnableVerboseLogging: true);
                    break;
                case CommandLineConstants.FlagOff:
                    SetLoggingModeForAllComponents(doEnableVerboseLogging: false);
                    break;
                case CommandLineConstants.FlagClear:
                    return new MelnotecCommandResult(DeleteProductLogFiles());
                case CommandLineConstants.KeyCopyTo:
                    // Validation guarantees two items for copyto, so the last item is the
                    // destination.
                    return new MelnotecCommandResult(CopyTracesTo(destinationFolderPath: parameters.Items.Last()));
                default:
                    // The earlier validation already rejects other modifiers, so this is reached
                    // only without it. The message echoes the original text, not the lowercased
                    // one.
                    throw new ArgumentException($"Unknown traces command modifier '{parameters.Items.First()}'.");
            }

            return new MelnotecCommandResult(ResultCode.Ok);
        }

        private static bool NeedToWaitAfterCommandExecute(CommandLineParameters parameters)
        {
            var modifier = parameters.Items.First().ToLowerInvariant();
            return (modifier == CommandLineConstants.FlagOn) || (modifier == CommandLineConstants.FlagOff);
        }

        private void SetLoggingModeForAllComponents(bool doEnableVerboseLogging)
        {
            _configurationManager.Modify<ILoggerSettingsSubset2>(loggerSettings =>
            {
                // Clearing first makes the list reflect only this command: off leaves it empty,
                // and a repeated on replaces the ids rather than duplicating them.
                loggerSettings.MaximumLoggingEnabledComponents.Clear();

                if (doEnableVerboseLogging)
                {
                    foreach (var componentId in GetComponentIds())
                    {
                        loggerSettings.MaximumLoggingEnabledComponents.Add(componentId);
                    }
                }
            });
        }

        private static ResultCode CopyTracesTo(string destinationFolderPath)
        {
            // The directory is created outside the try, so a failure here propagates as an
            // exception instead of becoming Fail.
            if (!Directory.Exists(destinationFolderPath))
            {
                Directory.CreateDirectory(destinationFolderPath);
            }

            try
            {
                LogsFolderHelper.CopyFilesTo(LogsFolderHelper.GetTracesFiles(), destinationFolderPath);
                return ResultCode.Ok;
            }
            catch (Exception ex)
            {
                // Any exception while copying is printed and reported as Fail (-3).
                Console.WriteLine(ex);
                return ResultCode.Fail;
            }
        }

        private static ResultCode DeleteProductLogFiles()
        {
            var deletionResult = LogsFolderHelper.DeleteTraces();

            // Returns Ok when at least one file was deleted or none were skipped, and Fail only
            // when nothing was deleted but some were skipped. For example, 0 deleted and 0 skipped
            // gives Ok, 2 deleted and 1 skipped gives Ok, and 0 deleted and 3 skipped gives Fail.
            return (deletionResult.DeletedCount > 0) || (deletionResult.SkippedCount == 0) ? ResultCode.Ok : ResultCode.Fail;
        }
    }
}
