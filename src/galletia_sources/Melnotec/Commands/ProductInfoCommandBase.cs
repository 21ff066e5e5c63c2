/*
 * Prints a fixed-format product report to the console and, with /ra, appends the same text to a
 * file. Subclasses supply the application identifier, the bases architecture and the two component
 * lists through the abstract methods. Product name and version come from assembly metadata, and
 * the OS and Target lines come from an updater filter provider built once from the installation
 * identifier in configuration. Some lines are constant: Patch letter is empty, SysArch is x64 and
 * Lang is undefined.
 */
using System;
using System.IO;
using Enterprise.Common;
using Enterprise.Common.Helpers;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Melnotec.Implementation;
using Enterprise.UpdaterPDK.AI.Interop;

namespace Enterprise.Melnotec.Commands
{
    public abstract class ProductInfoCommandBase : MelnotecCommandBase
    {
        /// <summary>
        /// Created in the constructor from the configured installation identifier and reused for
        /// the OS and Target lines of every report.
        /// </summary>
        private readonly UpdaterFilterValuesProvider _updaterFilterValuesProvider;

        protected ProductInfoCommandBase(IConfigurationLoader configurationLoader) : base(false, false)
        {
            var installationIdentifier = configurationLoader.Load<IInstallationIdentitySubset>()
                .InstallationIdentifier;
            _updaterFilterValuesProvider = new UpdaterFilterValuesProvider(installationIdentifier);
        }

        protected abstract string GetBasesArch();

        protected abstract string GetProductIdentifier();

        protected abstract string GetUpdatedComponents();

        protected abstract string GetRealUpdatedComponents();

        protected override void ValidateParameters(CommandLineParameters parameters)
        {
            // Only /ra is accepted, and it needs a value; CommandLineParameters lowercases that
            // value, so the report path is used in lower case.
            parameters.CheckThatContainsOnlySpecifiedKeys("ra");

            if (parameters.Keys.ContainsKey("ra") && String.IsNullOrEmpty(parameters.GetKeyValueOrEmpty("ra")))
            {
                throw new ArgumentException("Report file name is not specified.");
            }
        }

        protected override MelnotecCommandResult InternalExecute(CommandLineParameters parameters)
        {
            // Facade version repeats the product version, and each line ends with
            // Environment.NewLine, so each run adds one complete block to the report file.
            var log = @"Full product name: " + GetFullProductName() + Environment.NewLine +
                            @"Product version: " + GetProductVersion() + Environment.NewLine +
                            @"Patch letter: " + Environment.NewLine +
                            @"Facade version: " + GetProductVersion() + Environment.NewLine +
                            @"App: " + GetProductIdentifier() + Environment.NewLine +
                            @"Arch: " + GetBasesArch() + Environment.NewLine +
                            @"SysArch: x64" + Environment.NewLine +
                            @"OS: " + GetOsVersion() + Environment.NewLine +
                            @"Target: " + GetTargetValue() + Environment.NewLine +
                            @"Lang: undefined" + Environment.NewLine +
                            @"ComponentID: [" + GetUpdatedComponents() + "]" + Environment.NewLine +
                            @"ComponentID_real: [" + GetRealUpdatedComponents() + "]" + Environment.NewLine;
            Console.Write(log);
            // The console write happens first, so a failed file append still leaves the report on
            // screen and the result stays Ok.
            AppendToReportFile(parameters, log);
            return new MelnotecCommandResult(ResultCode.Ok);
        }

        private string GetOsVersion()
        {
            return _updaterFilterValuesProvider.GetOsFilterValue();
        }

        private string GetTargetValue()
        {
            return _updaterFilterValuesProvider.GetTargetFilterValue();
        }

        private static string GetFullProductName()
        {
            return AssemblyHelper.GetProductName() + " " + GetProductVersion();
        }

        private static string GetProductVersion()
        {
            return AssemblyHelper.GetProductVersion();
        }

        private static void AppendToReportFile(CommandLineParameters parameters, string logMessage)
        {
            if (!parameters.Keys.ContainsKey("ra"))
            {
                return;
            }
            ExceptionHandling.CriticalExceptionSafeHandle(() =>
            {
                var reportFilePath = parameters.GetKeyValueOrEmpty("ra");
                // For a bare file name such as "report.txt" the directory part is empty, so no
                // folder is created and the file is appended in the current directory.
                var reportFolder = Path.GetDirectoryName(reportFilePath);
                if(!reportFolder.IsNullOrWhiteSpace())
                {
                    PathHelper.EnsureDirectoryExists(reportFolder);
                }
                
                // AppendAllText creates the file if needed and adds to any earlier reports instead
                // of replacing them.
                File.AppendAllText(reportFilePath, logMessage);
            },
            exception =>
            {
                // Errors reaching this handler are printed and not rethrown, so the command's
                // result does not change.
                Console.WriteLine("Writing to report file failed with the error:\n{0}", exception);
            });
        }
    }
}
