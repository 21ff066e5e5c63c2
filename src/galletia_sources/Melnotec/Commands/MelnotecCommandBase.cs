/*
 * Defines the common command lifecycle. Execute validates the parameters, then runs the subclass's
 * InternalExecute inside a handler that prints any exception and returns Fail. Break lets another
 * caller request a stop: it sets a volatile flag exposed through IsBreakRequested and passes the
 * restart and failure choices to the supplied break signal handler. Results are plain integers,
 * holding either a ResultCode value or a number the subclass chooses.
 */
using System;

using Enterprise.Common;
using Enterprise.Common.Aop;
using Enterprise.Melnotec.Implementation;

namespace Enterprise.Melnotec.Commands
{
    public sealed class MelnotecCommandResult
    {
        public MelnotecCommandResult(ResultCode resultCode)
        {
            // Stores the enum's numeric value, so ResultCode values and raw integers share the one
            // Result field.
            Result = (int)resultCode;
        }

        public MelnotecCommandResult(int integerResult)
        {
            Result = integerResult;
        }

        public int Result { get; private set; }
    }

    public abstract class MelnotecCommandBase : IMelnotecCommand,
                                               IAbortionRequestIndicator
    {
        #region Break control

        /// <summary>
        /// Volatile so that a write from Break on one thread is seen by readers of IsBreakRequested
        /// on another thread.
        /// </summary>
        private volatile bool _isBreakRequested;

        private readonly bool _isServiceRestartRequiredOnBreak;
        private readonly bool _doTreatCommandTimeoutAsFailureOnBreak;

        protected MelnotecCommandBase(bool isServiceRestartRequiredOnBreak = false,
                                     bool doTreatCommandTimeoutAsFailureOnBreak = false)
        {
            _isServiceRestartRequiredOnBreak = isServiceRestartRequiredOnBreak;
            _doTreatCommandTimeoutAsFailureOnBreak = doTreatCommandTimeoutAsFailureOnBreak;
        }

        #endregion

        public bool IsBreakRequested
        {
            get { return _isBreakRequested; }
        }

        public MelnotecCommandResult Execute(CommandLineParameters parameters)
        {
            // Validation runs outside the exception handler, so its exceptions reach the caller
            // instead of becoming Fail.
            ValidateParameters(parameters);

            return ExceptionHandling.CriticalExceptionSafeHandle(() => InternalExecute(parameters),
                                        (exception) =>
                                            {
                                                Console.WriteLine(exception);
                                                return new MelnotecCommandResult(ResultCode.Fail);
                                            });
        }

        public void Break(IBreakSignalHandler breakSignalHandler,
                          CommandLineParameters parameters)
        {
            // A command that refuses the break leaves both the flag and the handler untouched.
            if (!IsBreakable(parameters))
            {
                return;
            }

            _isBreakRequested = true;
            // The break is reported as a failure when either the subclass asks for it for these
            // parameters or the constructor flag is set.
            bool isToAlwaysBreakFailed = ShouldBreakResultBeAlwaysBreakFailed(parameters) ||
                                          _doTreatCommandTimeoutAsFailureOnBreak;
            breakSignalHandler.Break(_isServiceRestartRequiredOnBreak,
                                     isToAlwaysBreakFailed);
        }

        protected abstract void ValidateParameters(CommandLineParameters parameters);

        protected virtual bool ShouldBreakResultBeAlwaysBreakFailed(CommandLineParameters parameters)
        {
            return false;
        }

        protected virtual bool IsBreakable(CommandLineParameters parameters)
        {
            return true;
        }

        protected abstract MelnotecCommandResult InternalExecute(CommandLineParameters parameters);
    }
}
