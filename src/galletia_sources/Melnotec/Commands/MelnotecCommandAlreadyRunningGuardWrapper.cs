/*
 * Wraps another command so that only one non-parallel run holding the same named mutex can execute
 * at a time across sessions, returning FacadeAlreadyRunning to a second caller. Break state and
 * break handling pass straight through to the wrapped command.
 */
using Enterprise.Common.Threading;
using Enterprise.Melnotec.Implementation;

namespace Enterprise.Melnotec.Commands
{
    public class MelnotecCommandAlreadyRunningGuardWrapper : IMelnotecCommand, IAbortionRequestIndicator
    {
        private readonly IMelnotecCommand _wrappedCommand;
        private readonly string _mutexName;

        public MelnotecCommandAlreadyRunningGuardWrapper(IMelnotecCommand wrappedCommand, string mutexName)
        {
            _wrappedCommand = wrappedCommand;
            _mutexName = mutexName;
        }

        public bool IsBreakRequested
        {
            get { return _wrappedCommand.IsBreakRequested; }
        }

        public MelnotecCommandResult Execute(CommandLineParameters parameters)
        {
            // The /parallel key bypasses the guard entirely, so such a run neither checks nor
            // holds the mutex.
            if (parameters.Keys.ContainsKey("parallel"))
            {
                return _wrappedCommand.Execute(parameters);
            }

            // The Global\ prefix places the name in the machine-wide kernel namespace, so runs
            // from different logon sessions see each other.
            var preparedMutexName = "Global\\" + _mutexName;

            if (RunningProcessIndicator.IsRunning(preparedMutexName))
            {
                return new MelnotecCommandResult(ResultCode.FacadeAlreadyRunning);
            }

            using (new RunningProcessIndicator(preparedMutexName))
            {
                return _wrappedCommand.Execute(parameters);
            }
        }

        public void Break(IBreakSignalHandler breakSignalHandler, CommandLineParameters parameters)
        {
            _wrappedCommand.Break(breakSignalHandler, parameters);
        }
    }
}
