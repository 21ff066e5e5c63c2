/*
 * Runs a scan over files or URLs given on the command line or in a list file, writes an optional
 * report, and turns the outcome into a ResultCode. Validation fixes the allowed keys, including
 * any a subclass adds, and their allowed combinations. Execution can run under a timeout. It
 * builds a report builder chosen by scanner key, expands the items into concrete paths, writes the
 * report caption, calls the subclass's Scan, and then writes statistics. Missing files or
 * directories become InvalidPath, and an unreachable service endpoint becomes ProductNotReady.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Enterprise.Common;
using Enterprise.Common.Collections;
using Enterprise.Common.ExtensionAlgorithms;
using Enterprise.Common.Helpers;
using Enterprise.Common.Threading;
using Enterprise.Melnotec.Implementation;
using Enterprise.Melnotec.Interface;
using Enterprise.Melnotec.Report;
using System.ServiceModel;

namespace Enterprise.Melnotec.Commands
{
    public abstract class ScanCommandBase : MelnotecCommandBase
    {
        private const string AntivirusKeyName = "av";
        private const string AntiphishingKeyName = "ap";
        private const string WmufKeyName = "wmuf";
        private const string ReportKeyName = "ra";
        private const string ListKeyName = "lst";
        private const string UrlKeyName = "url";
        private const string TimeoutKeyName = "timeout";
        private const string MaxtimeKeyName = "maxtime";
        private const string ParallelKeyName = "parallel";

        /// <summary>
        /// Cancelled scans map to BreakOk; every other value maps to the ResultCode of the same
        /// name.
        /// </summary>
        private static readonly OneToOneMapper<ScanOperationResult, ResultCode>
            ScanResultMapper = new OneToOneMapper<ScanOperationResult, ResultCode>
            {
                { ScanOperationResult.Ok, ResultCode.Ok },
                { ScanOperationResult.AllDetection, ResultCode.AllDetection },
                { ScanOperationResult.PartialDetection, ResultCode.PartialDetection },
                { ScanOperationResult.ProcessingErrors, ResultCode.ProcessingErrors },
                { ScanOperationResult.CommandNotSupported, ResultCode.CommandNotSupported },
                { ScanOperationResult.InvalidPath, ResultCode.InvalidPath },
                { ScanOperationResult.UncategorizedFiles, ResultCode.UncategorizedFiles },
                { ScanOperationResult.Fail, ResultCode.Fail },
                { ScanOperationResult.Cancelled, ResultCode.BreakOk },
                { ScanOperationResult.ProductNotReady, ResultCode.ProductNotReady }
            };

        private readonly ITimeoutingExecuter _timeoutingExecutor;

        protected ScanCommandBase(ITimeoutingExecuter timeoutingExecutor)
        {
            _timeoutingExecutor = timeoutingExecutor;
        }

        protected override void ValidateParameters(CommandLineParameters parameters)
        {
            // Subclasses can widen the accepted keys through GetProductSpecificKeys.
            parameters.CheckThatContainsOnlySpecifiedKeys(new[]
                                                          {
                                                              AntivirusKeyName,
                                                              AntiphishingKeyName,
                                                              WmufKeyName,
                                                              ReportKeyName,
                                                              ListKeyName,
                                                              UrlKeyName,
                                                              TimeoutKeyName,
                                                              MaxtimeKeyName,
                                                              ParallelKeyName
                                                          }.Concat(GetProductSpecificKeys()).ToArray());
            // The ap and url keys cannot be combined.
            parameters.CheckDoesNotContainMutuallyExclusiveKeys(AntiphishingKeyName,
                                                                UrlKeyName);
            // Passes when maxtime is absent or av is present; for example, maxtime with only ap
            // throws.
            Guard.CheckTrue<ArgumentException>(!parameters.Keys.ContainsKey(MaxtimeKeyName) ||
                parameters.Keys.ContainsKey(AntivirusKeyName),
                () => new ArgumentException("Maxtime key supported only for av scan."));
            ValidateProductSpecificKeys(parameters);
            // Either command-line items or a list file must supply something to scan.
            Guard.CheckTrue<ArgumentException>(parameters.Items.Any() ||
                parameters.Keys.ContainsKey(ListKeyName),
                () => new ArgumentException("No items to scan specified."));
            // The ra key needs a non-empty value naming the report file.
            if (parameters.Keys.ContainsKey(ReportKeyName) &&
                string.IsNullOrEmpty(parameters.GetKeyValueOrEmpty(ReportKeyName)))
            {
                throw new ArgumentException("Report file name is not specified.");
            }
        }

        protected override MelnotecCommandResult InternalExecute(CommandLineParameters parameters)
        {
            // Wrapped in a delegate so the same scan can run directly or under the timeout
            // executor.
            Func<ResultCode> operationToBePerformed = () => PerformScan(parameters);
            try
            {
                // With the timeout key, the executor is given the seconds from GetTimeout and a
                // fallback that yields ResultCode.Timeout. Without that key, the scan is invoked
                // directly.
                return new MelnotecCommandResult(
                    parameters.Keys.ContainsKey(TimeoutKeyName)
                        ? _timeoutingExecutor.TryExecute(
                            operationToBePerformed,
                            GetTimeout(parameters),
                            () => ResultCode.Timeout)
                        : operationToBePerformed());
            }

            catch (FileNotFoundException)
            {
                // Raised, among other places, by TryGetFilesFromWildcard when a plain file name
                // does not exist.
                return new MelnotecCommandResult(ResultCode.InvalidPath);
            }

            catch (DirectoryNotFoundException)
            {
                return new MelnotecCommandResult(ResultCode.InvalidPath);
            }

            catch (EndpointNotFoundException)
            {
                // EndpointNotFoundException comes from WCF and means the scanning service endpoint
                // could not be reached.
                return new MelnotecCommandResult(ResultCode.ProductNotReady);
            }
        }

        protected virtual IEnumerable<string> GetProductSpecificKeys()
        {
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Chooses a builder by the first scanner key present, in the order av, ap, wmuf; with none
        /// of them the stub builder is used. The same maximum time goes to every non-stub builder.
        /// </summary>
        protected virtual IReportBuilder CreateReportBuilder(CommandLineParameters parameters,
                                                             IReportWriter reportWriter)
        {
            TimeSpan maxTime = GetMaxTime(parameters);
            if (parameters.Keys.ContainsKey(AntivirusKeyName))
                return new CommonReportBuilder(reportWriter, maxTime);
            else if (parameters.Keys.ContainsKey(AntiphishingKeyName))
                return new AntiphishingReportBuilder(reportWriter,
                                                     maxTime,
                                                     AntiphishingScannerType.Antiphishing);
            else if (parameters.Keys.ContainsKey(WmufKeyName))
                return new AntiphishingReportBuilder(reportWriter,
                                                     maxTime,
                                                     AntiphishingScannerType.Wmuf);
            else
                return new ReportBuilderStub();
        }

        protected static TimeSpan GetMaxTime(CommandLineParameters parameters)
        {
            // Without maxtime the limit is TimeSpan.MaxValue; for example, maxtime 30 gives 30
            // seconds.
            return parameters.Keys.ContainsKey(MaxtimeKeyName)
                ? TimeSpan.FromSeconds(parameters.GetNonnegativeKeyValue(MaxtimeKeyName))
                : TimeSpan.MaxValue;
        }

        private static string[] GetItemsToBeScanned(CommandLineParameters commandLine,
                                                    string reportFileToExclude)
        {
            // The wmuf key switches the items from file paths to URLs.
            if (!commandLine.Keys.ContainsKey(WmufKeyName))
            {
                return GetFilesToBeScanned(commandLine, reportFileToExclude);
            }
            return GetUrlsToBeScanned(commandLine);
        }

        private static string[] GetFilesToBeScanned(CommandLineParameters commandLine,
                                                    string reportFileToExclude)
        {
            IEnumerable<string> filesFromListFile = Enumerable.Empty<string>();
            if (commandLine.Keys.ContainsKey(ListKeyName))
            {
                // Relative entries in the list file are resolved against the list file's own
                // directory, and rooted entries are kept as they are. For example, a line a\b.exe
                // in C:\scan\list.txt becomes C:\scan\a\b.exe.
                string listFilePath = commandLine.Keys[ListKeyName];
                var listFileFiles = File.ReadAllLines(listFilePath);
                string listFileBase = Path.GetDirectoryName(listFilePath);
                filesFromListFile =
                    listFileFiles
                        .Select(path =>
                            Path.IsPathRooted(path)
                                ? path
                                : Path.Combine(listFileBase, path));
            }
            // Command-line items come before list entries. Each is expanded into files, and any
            // file whose full path equals the report path, ignoring case, is dropped so the report
            // itself is not scanned.
            return commandLine.Items
                              .Concat(filesFromListFile)
                              .SelectMany(ExpandScanItem)
                              .Where(file => !StringComparer.OrdinalIgnoreCase.Equals(Path.GetFullPath(file),
                                                                                      reportFileToExclude))
                              .ToArray();
        }

        private static string[] GetUrlsToBeScanned(CommandLineParameters commandLine)
        {
            // URL lists are read verbatim, with no path resolution, and command-line items are
            // then not used.
            if (commandLine.Keys.ContainsKey(ListKeyName))
            {
                return File.ReadAllLines(commandLine.Keys[ListKeyName]);
            }
            // Without a list, exactly one URL item is required; Single throws otherwise.
            return new[] { commandLine.Items.Single() };
        }

        private ResultCode PerformScan(CommandLineParameters parameters)
        {
            IReportBuilder reportBuilder;
            // The report path is made absolute so it can be compared with the full paths of the
            // expanded files.
            string reportFilePath = parameters.Keys.ContainsKey(ReportKeyName)
                                        ? Path.GetFullPath(parameters.Keys[ReportKeyName])
                                        : string.Empty;
            // The writer is disposed after the scan and statistics are done, including when an
            // exception leaves the block.
            using (var reportWriter = new FallbackModeReportWriter(reportFilePath))
            {
                reportBuilder = CreateReportBuilder(parameters, reportWriter);
                return ExceptionHandling.SafeHandleFileBlockedError(
                    () =>
                    {
                        // Expansion happens before the caption is written, so a missing item
                        // aborts the run before anything is written to the report.
                        string[] itemsToScan = GetItemsToBeScanned(parameters, reportFilePath);
                        Console.WriteLine("Items to scan:\n{0}", itemsToScan.JoinToString(Environment.NewLine));
                        Console.WriteLine("Items will be shuffled before scanning.");
                        // The command itself is passed in as well, giving the scan access to
                        // IsBreakRequested.
                        ScanOperationParameters scanOperationParameters =
                            new ScanOperationParameters(parameters,
                                                        reportBuilder,
                                                        itemsToScan,
                                                        this);

                        // The caption is written before scanning and the statistics after it, so
                        // the statistics follow the completed scan.
                        reportBuilder.WriteReportCaption(parameters);
                        ResultCode result = ScanResultMapper.Map(Scan(scanOperationParameters));
                        reportBuilder.WriteScanningStatistics();
                        return result;
                    },
                    LogAndReturnThatFileIsBlocked);
            }
        }


        private static ResultCode LogAndReturnThatFileIsBlocked(Exception exception)
        {
            Console.WriteLine(exception);
            // A blocked file is reported as ProcessingErrors rather than as a failure of the whole
            // command.
            return ResultCode.ProcessingErrors;
        }

        private static TimeSpan GetTimeout(CommandLineParameters parameters)
        {
            // The timeout value is in seconds; for example, timeout 60 allows one minute.
            return TimeSpan.FromSeconds(parameters.GetNonnegativeKeyValue(TimeoutKeyName));
        }

        private static string[] ExpandScanItem(string item)
        {
            // A directory expands to every file beneath it, recursively; anything else is treated
            // as a file name or a wildcard.
            return Directory.Exists(item)
                       ? Directory.GetFiles(item, "*.*", SearchOption.AllDirectories)
                       : TryGetFilesFromWildcard(item);
        }

        private static string[] TryGetFilesFromWildcard(string wildcard)
        {
            // A plain name must exist, but a wildcard may match nothing and then contributes no
            // files.
            if (!IsWildcardedFileName(wildcard) &&
                !File.Exists(wildcard))
            {
                throw new FileNotFoundException("File not found.",
                                                wildcard);
            }
            // Matching covers only the pattern's own directory; for example, C:\x\*.dll lists the
            // dll files in C:\x but not in its subfolders. A plain file name that exists matches
            // just itself.
            return Directory.GetFiles(GetDirectoryName(wildcard),
                                      Path.GetFileName(wildcard));
        }



        private static bool IsWildcardedFileName(string fileName)
        {
            return fileName.Contains("*") || (fileName.Contains("?"));
        }

        private static string GetDirectoryName(string filePath)
        {
            // A bare pattern such as *.exe has no directory part, so the current directory "." is
            // searched.
            string directoryName = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directoryName))
            {
                return directoryName;
            }
            return ".";
        }

        protected abstract void ValidateProductSpecificKeys(CommandLineParameters parameters);

        protected abstract ScanOperationResult Scan(ScanOperationParameters parameters);
    }
}
