// Stand-in for ConsoleProcessExecutionResult of the maker's Enterprise.Common library.
namespace Enterprise.Common.ProcessUtils
{
    public sealed class ConsoleProcessExecutionResult
    {
        public ConsoleProcessExecutionResult(int exitCode)
        {
            ExitCode = exitCode;
        }

        public int ExitCode { get; }
    }
}
