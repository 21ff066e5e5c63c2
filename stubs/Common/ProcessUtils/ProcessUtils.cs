// Stand-in for ProcessUtils of the maker's Enterprise.Common library.
using System.Diagnostics;

namespace Enterprise.Common.ProcessUtils
{
    public static class ProcessUtils
    {
        public static ConsoleProcessExecutionResult ExecuteConsoleProcess(string path, string arguments)
        {
            using (Process process = Process.Start(path, arguments))
            {
                process.WaitForExit();
                return new ConsoleProcessExecutionResult(process.ExitCode);
            }
        }
    }
}
