/*
 * Wires the shell info, the command factory and a break-signal handler tied to the security
 * service name, then returns Shell.Run's value as the exit code.
 */
using Enterprise.Common;
using Enterprise.Common.Threading;

namespace Enterprise.Melnotec
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var shellInfoProvider = new ShellInfoProvider();
            var breakSignalHandler = new BreakSignalHandler(
                shellInfoProvider.SecurityServiceName,
                new TimeoutingExecuter(new ThreadPooledJobExecuter(), new CurrentTimeProvider()));
            return new Shell(shellInfoProvider, new CommandFactory(), breakSignalHandler).Run(args);
        }
    }
}
