/*
 * Implements the dumps command, which picks one of four actions from the keys given. With no keys
 * it reports whether the logs folder holds .dmp files, /create runs the dump tool against the
 * configured applications, /copyto copies existing dumps to a folder, and /clear deletes them.
 * ValidateParameters and InternalExecute branch on the same keys in the same order, so create wins
 * over everything else and copyto wins over clear. The create path relies on DumpsHelper and the
 * others on LogsFolderHelper, and a break requested during creation overrides the helper's result.
 */
using System;
using System.IO;
using System.Linq;
using Enterprise.Common;
using Enterprise.Common.Collections;
using Enterprise.Common.Helpers.Win32;
using Enterprise.Melnotec.Implementation;

namespace Enterprise.Melnotec.Commands
{
    /// <summary>
    /// Class represents melnotec commands 
    /// </summary>
    public sealed class DumpsCommand : MelnotecCommandBase
    {
        /// <summary>
        /// Applications whose processes are dumped by /create, passed unchanged to
        /// DumpsHelper.Create.
        /// </summary>
        private readonly ApplicationDescription[] _applicationDescriptions;

        public DumpsCommand(ApplicationDescription[] applicationDescriptions, 
            bool isServiceRestartRequiredOnBreak = false, bool doTreatCommandTimeoutAsFailureOnBreak = false) :
            base(isServiceRestartRequiredOnBreak, doTreatCommandTimeoutAsFailureOnBreak)
        {
            _applicationDescriptions = applicationDescriptions;
        }

        /// <summary>
        /// True only when the /create key is present; every other action of this command answers
        /// false.
        /// </summary>
        protected override bool ShouldBreakResultBeAlwaysBreakFailed(CommandLineParameters parameters)
        {
            return parameters.Keys.ContainsKey("create");
        }

        protected override void ValidateParameters(CommandLineParameters parameters)
        { 
            // With no keys the command is a plain availability query, so free-standing items such
            // as "dumps extra" are rejected rather than ignored.
            if (!parameters.Keys.Any())
            {
                Guard.CheckFalse<ArgumentException>(parameters.Items.Any(),
                                                    () =>
                                                        new ArgumentException(
                                                            "Unexpected command arguments: " +
                                                            parameters.Items.JoinToString(" ")));
                return;
            }

            // Any key set without /create goes to the copy checks, so a lone /timeout fails there
            // as an unknown key.
            if (parameters.Keys.ContainsKey("create"))
            {
                ValidateCreateParams(parameters);
            }
            else
            {
                ValidateCopyToParams(parameters);
            }
        }

        protected override MelnotecCommandResult InternalExecute(CommandLineParameters parameters)
        {
            if (!parameters.Keys.Any())
            {
                return new MelnotecCommandResult(CheckDumpsAvailability());
            }

            if (parameters.Keys.ContainsKey("create"))
            {
                return CreateDumps(parameters);
            }

            if (parameters.Keys.ContainsKey("copyto"))
            {
                return new MelnotecCommandResult(CopyDumpsTo(parameters.GetKeyValueOrEmpty("copyto")));
            }

            // After validation the only key that can reach here is /clear; IllegalArguments
            // answers a call with other keys that skipped validation.
            var resultCode = parameters.Keys.ContainsKey("clear")
                                 ? ClearDumps()
                                 : ResultCode.IllegalArguments;
            return new MelnotecCommandResult(resultCode);
        }

        private MelnotecCommandResult CreateDumps(CommandLineParameters parameters)
        {
            // GetNonnegativeKeyValue also rejects negative timeouts that the int.TryParse check in
            // validation lets through; the value is in minutes, and 0 means no time limit.
            var timeoutValue = parameters.GetNonnegativeKeyValue("timeout");
            var melnotecCommandResult = DumpsHelper.Create(_applicationDescriptions, timeoutValue);
            // A break requested while dumps were being made replaces whatever the helper returned,
            // even Ok, with BreakFailed.
            if (!IsBreakRequested)
            {
                return melnotecCommandResult;
            }
            return new MelnotecCommandResult(ResultCode.BreakFailed);
        }

        private static void ValidateCreateParams(CommandLineParameters parameters)
        {
            // Combining /create with /copyto or /clear fails here as an unknown key.
            parameters.CheckThatContainsOnlySpecifiedKeys("create", "timeout");
            
            if (!parameters.Keys.ContainsKey("timeout"))
            {
                throw new ArgumentException("Create key can not be used without timeout");
            }

            var timeout = parameters.GetKeyValueOrEmpty("timeout");
            if (parameters.Keys.ContainsKey("timeout") && timeout.IsNullOrWhiteSpace())
            {
                throw new ArgumentException("Timeout value is not specified for timeout key.");
            }

            int timeoutValue;
            // This is a parse check only; "/timeout -3" passes here and is rejected later by
            // GetNonnegativeKeyValue.
            if (timeout.IsNotBlank() && !int.TryParse(timeout, out timeoutValue))
            {
                throw new ArgumentException("Bad value for timeout - " + timeout);
            }

            // Elevation is checked last, so argument errors are reported before the rights error.
            if (!Win32Helper.IsElevated())
            {
                throw new Exception("Dump creation command require administrative rights. Please run command in elevated mode.");
            }
        }

        private static void ValidateCopyToParams(CommandLineParameters parameters)
        {
            parameters.CheckThatContainsOnlySpecifiedKeys("copyto", "clear");

            if (parameters.Keys.ContainsKey("copyto") && parameters.GetKeyValueOrEmpty("copyto").IsNullOrWhiteSpace())
            {
                throw new ArgumentException("Destination folder path for copyto key is not specified.");
            }

            // Copying and clearing in one call is refused, so dumps are never deleted in the same
            // run that copies them.
            if (parameters.Keys.ContainsKey("clear") && parameters.Keys.ContainsKey("copyto"))
            {
                throw new ArgumentException("Clear flag cannot be used with copyto key.");
            }
        }

        private static ResultCode CheckDumpsAvailability()
        {
            // Looks only at *.dmp files directly inside the logs folder.
            return LogsFolderHelper.HasDumps() ? ResultCode.HasDumps : ResultCode.HasNoDumps;
        }

        private static ResultCode CopyDumpsTo(string destinationFolderPath)
        {
            string[] dumpsList;
            try
            {
                // Listing failures, such as a missing logs folder, end as Fail before any copy
                // starts.
                dumpsList = LogsFolderHelper.GetDumpsFiles();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                return ResultCode.Fail;
            }
            
            try
            {
                LogsFolderHelper.CopyFilesTo(dumpsList, destinationFolderPath);
                // An empty dump list still creates the destination folder but yields Fail, so Fail
                // means either nothing to copy or a path problem.
                return dumpsList.Length == 0 ? ResultCode.Fail : ResultCode.Ok;
            }
            catch (FileNotFoundException exception)
            {
                Console.WriteLine(exception);
                return ResultCode.Fail;
            }
            catch (DirectoryNotFoundException exception)
            {
                Console.WriteLine(exception);
                return ResultCode.Fail;
            }
            catch (Exception exception)
            {
                // Any other copy error, for example lack of access, is reported as
                // FilesHaveNotCopied, which keeps it apart from the missing-path cases above.
                Console.WriteLine(exception);
                return ResultCode.FilesHaveNotCopied;
            }
        }

        private static ResultCode ClearDumps()
        {
            // DeleteDumps gives no count back, so HasNoDumps is returned without rechecking the
            // folder.
            LogsFolderHelper.DeleteDumps();
            return ResultCode.HasNoDumps;
        }
    }
}
