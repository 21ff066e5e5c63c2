/*
 * Base for update commands. Subclasses perform the update and supply the report lines, while this
 * class validates the optional report-file key, maps the update outcome to a ResultCode and writes
 * the report. InternalExecute runs Update first and then collects the reports, so the report text
 * is gathered after the update returns. The report goes to the file named by the ra key when
 * appending succeeds, and to the console otherwise.
 */
namespace Enterprise.Melnotec.Commands
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;

    using Enterprise.Common;
    using Enterprise.Common.Collections;
    using Enterprise.Common.Helpers;
    using Enterprise.Melnotec.Implementation;
    using Enterprise.Melnotec.Interface;

    public abstract class UpdateCommandBase : MelnotecCommandBase
    {
        /// <summary>
        /// Built once in the static constructor and only read afterwards. It maps six update
        /// outcomes to result codes, for example RebootIsNeeded to UpdateNeedReboot (2) and
        /// BasesCorrupted to BasesCorrupted (-6).
        /// </summary>
        private static readonly OneToOneMapper<UpdateOperationResult, ResultCode> UpdateResultMapper;

        static UpdateCommandBase()
        {
            var updateResultMapper = new OneToOneMapper<UpdateOperationResult, ResultCode>();
            updateResultMapper.Add(UpdateOperationResult.Ok, ResultCode.Ok);
            updateResultMapper.Add(UpdateOperationResult.NothingToUpdate, ResultCode.NothingToUpdate);
            updateResultMapper.Add(UpdateOperationResult.RebootIsNeeded, ResultCode.UpdateNeedReboot);
            updateResultMapper.Add(UpdateOperationResult.LicensingError, ResultCode.LicenseError);
            updateResultMapper.Add(UpdateOperationResult.UpdateFailed, ResultCode.UpdateFailed);
            updateResultMapper.Add(UpdateOperationResult.BasesCorrupted, ResultCode.BasesCorrupted);
            UpdateResultMapper = updateResultMapper;
        }

        protected UpdateCommandBase()
            : base()
        {
        }

        protected override void ValidateParameters(CommandLineParameters parameters)
        {
            // Only the report-file key is accepted, and when present it must carry a non-empty
            // value, so an ra key with no value is rejected.
            parameters.CheckThatContainsOnlySpecifiedKeys(CommandLineConstants.KeyReportFile);

            if (parameters.Keys.ContainsKey(CommandLineConstants.KeyReportFile) &&
                String.IsNullOrEmpty(parameters.GetKeyValueOrEmpty(CommandLineConstants.KeyReportFile)))
            {
                throw new ArgumentException("Report file name is not specified.");
            }
        }

        protected override MelnotecCommandResult InternalExecute(CommandLineParameters parameters)
        {
            // At most one positional item is passed on. None gives an empty string, and two or
            // more make SingleOrDefault throw InvalidOperationException.
            var updateParameters = new UpdateOperationParameters(parameters, parameters.Items.SingleOrDefault() ?? string.Empty);

            var updateResult = Update(updateParameters);

            // The report is written whatever the update outcome, before the result is mapped.
            WriteUpdateReportToReportFileOrConsole(parameters);

            return new MelnotecCommandResult(UpdateResultMapper.Map(updateResult));
        }

        protected abstract UpdateOperationResult Update(UpdateOperationParameters parameters);

        protected abstract string[] GetUpdateReports();

        private void WriteUpdateReportToReportFileOrConsole(CommandLineParameters parameters)
        {
            var report = GetUpdateReports().JoinToString(Environment.NewLine);
            // An empty or whitespace-only report produces no output at all, not even the
            // command-line header.
            if (string.IsNullOrWhiteSpace(report))
            {
                return;
            }

            // The header line records the invoking command line, using the string form of the
            // parameters.
            report = $"; Command line: melnotec {parameters}{Environment.NewLine}{report}";

            // Because of the short-circuit, no file write is tried without the key. With the key,
            // a failed append returns false and the report falls back to the console.
            var isUpdateReportRedirected =
                parameters.Keys.ContainsKey(CommandLineConstants.KeyReportFile) &&
                TryAppendUpdateReportToReportFile(parameters.Keys[CommandLineConstants.KeyReportFile], report);

            if (!isUpdateReportRedirected)
            {
                Console.WriteLine(report);
            }
        }

        private static bool TryAppendUpdateReportToReportFile(string reportFileName, string report)
        {
            return ExceptionHandling.CriticalExceptionSafeHandle(
                () =>
                    {
                        EnsureFolderExists(reportFileName);
                        // Appends in UTF-8, so repeated runs accumulate in the same file.
                        File.AppendAllText(reportFileName, report, Encoding.UTF8);
                        return true;
                    },
                _ => false);
        }

        private static void EnsureFolderExists(string reportFileName)
        {
            var folderName = Path.GetDirectoryName(reportFileName);
            // A bare file name has an empty directory part, so the file is written relative to the
            // current directory and no folder is created. CreateDirectory does nothing for a
            // folder that already exists.
            if (!string.IsNullOrWhiteSpace(folderName))
            {
                Directory.CreateDirectory(folderName);
            }
        }
    }
}
