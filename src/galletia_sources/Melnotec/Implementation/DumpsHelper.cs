/*
 * Creates crash dumps of every running process of the given applications by starting an external
 * dump tool per process, choosing the 32-bit or x64 tool from each description. Create runs the
 * whole pass directly when the timeout is zero. Otherwise it runs the pass under a
 * TimeoutingExecuter with the timeout in minutes, counting successful dumps in a shared local so
 * the timeout result can tell partial success from none. Dumps are written to the logs folder from
 * LogsFolderHelper, where the dumps command later finds, copies and clears them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Enterprise.Common;
using Enterprise.Common.Helpers;
using Enterprise.Common.ProcessUtils;
using Enterprise.Common.Threading;
using Enterprise.Melnotec.Commands;
using ProcessUtils = Enterprise.Common.ProcessUtils.ProcessUtils;

namespace Enterprise.Melnotec.Implementation
{
    public static class DumpsHelper
    {
        /// <summary>
        /// Both tool paths are fixed beside the executing assembly and resolved once, at type
        /// initialization.
        /// </summary>
        private static readonly string DumpTool32 = Path.Combine(PathHelper.GetExecutingAssemblyDirectoryName(),
                                                                 "Enterprise.OutprocCrashDumpCreator.exe");
        private static readonly string DumpTool64 = Path.Combine(PathHelper.GetExecutingAssemblyDirectoryName(),
                                                                 "Enterprise.OutprocCrashDumpCreator.x64.exe");

        public static MelnotecCommandResult Create(ApplicationDescription[] descriptions, int timeout)
        {
            if (timeout == 0)
            {
                // Zero means no limit: the pass runs on the caller's thread and no dumps are
                // counted.
                return CreateApplicationsDump(descriptions, Actions.DoNothing);
            }

            // Captured by both lambdas below: the job increments it for each dump whose tool exits
            // with code 0, and the timeout result reads it.
            var createdDumpsCount = 0;
            var timeoutingExecuter = new TimeoutingExecuter(new ThreadPooledJobExecuter(),
                                                            new CurrentTimeProvider());

            // The third delegate gives Timeout when at least one dump was counted and Fail
            // otherwise; with timeout 2 the limit is two minutes.
            return timeoutingExecuter.TryExecute(
                () => CreateApplicationsDump(descriptions,
                                             () => createdDumpsCount++),
                TimeSpan.FromMinutes(timeout),
                () => createdDumpsCount > 0
                        ? new MelnotecCommandResult(ResultCode.Timeout)
                        : new MelnotecCommandResult(ResultCode.Fail));
        }

        private static MelnotecCommandResult CreateApplicationsDump(ApplicationDescription[] descriptions, Action onDumpCreated)
        {
            var dumpCreationProblem = 0;
            foreach (var applicationDescription in descriptions)
            {
                var processes = Process.GetProcessesByName(applicationDescription.ApplicationName);
                // A main product application with no running process ends the whole pass with Fail
                // at once and skips later descriptions; other absent applications are passed over
                // and do not count as problems.
                if (processes.Length == 0)
                {
                    if (applicationDescription.IsMainProductApplication)
                    {
                        return new MelnotecCommandResult(ResultCode.Fail);
                    }
                    continue;
                }

                foreach (var process in processes)
                {
                    // Each process is handled on its own, so one failing dump does not stop the
                    // others.
                    ExceptionHandling.CriticalExceptionSafeHandle(
                        () =>
                        {
                            var result = CreateDumpByPid(process.Id, applicationDescription.Is32Bit);
                            if (result.ExitCode == 0)
                            {
                                onDumpCreated();
                                return;
                            }
                            // A nonzero exit code and a caught exception both count as one
                            // problem.
                            dumpCreationProblem++;
                        },
                        exception =>
                        {
                            dumpCreationProblem++;
                        });
                }
            }

            // Ok needs every attempted dump to succeed; three processes with one nonzero exit give
            // Fail, even though two dumps exist.
            return dumpCreationProblem == 0
                ? new MelnotecCommandResult(ResultCode.Ok)
                : new MelnotecCommandResult(ResultCode.Fail);
        }

        private static ConsoleProcessExecutionResult CreateDumpByPid(int pid, bool is32Bit)
        {
            // Is32Bit picks the tool from the application's description, not from the bitness of
            // the current process.
            return
                ProcessUtils.ExecuteConsoleProcess(is32Bit ? DumpTool32 : DumpTool64,
                                                   new DumpCreatorParams(
                                                       LogsFolderHelper.GetLogsFolder(),
                                                       pid,
                                                       false,
                                                       String.Empty,
                                                       true)
                                                       .ToString());
        }

        private sealed class DumpCreatorParams
        {
            private readonly string _outFolder;
            private readonly int _processId;
            private readonly bool _includeChildren;
            private readonly string _comment;
            private readonly int _maxCountOfDumps;
            private readonly bool _addSeDebugPrivilege;

            public DumpCreatorParams(string outFolder,
                                     int processId,
                                     bool includeChildren,
                                     string comment,
                                     bool addSeDebugPrivilege)
            {
                _outFolder = outFolder;
                _processId = processId;
                _includeChildren = includeChildren;
                _comment = comment;
                // The limit of 1000 dumps is fixed and is not a constructor parameter.
                _maxCountOfDumps = 1000;
                _addSeDebugPrivilege = addSeDebugPrivilege;
            }

            public override string ToString()
            {
                // Fields are joined by spaces in this order. With folder C:\app\logs and pid 1234
                // the text is "C:\app\logs" 1234 False "" 1000 True: the folder is quoted so
                // spaces stay in one argument, and the empty comment is kept as "" so the later
                // values stay in place.
                return 
                    "\"" + _outFolder + "\" " +
                    _processId + " " +
                    _includeChildren + " " +
                    _comment.GetDefaultIfNullOrWhiteSpace("\"\"") + " " +
                    _maxCountOfDumps + " " +
                    _addSeDebugPrivilege;
            }
        }
    }
}
