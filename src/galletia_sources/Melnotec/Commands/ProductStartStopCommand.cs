/*
 * Starts or stops a named service, and after a start also waits until the scanner processes are
 * running. After a successful start it polls the process count once a second, for up to 120
 * attempts, until the count equals the subclass's expected value, then waits a further 10 seconds
 * before reporting Ok. A failed start, a timed-out wait or a failed stop all yield
 * ProductNotReady. A break of this command is always reported as a failure, because the base
 * constructor is given that flag.
 */
using System;
using System.Diagnostics;
using System.Threading;

using Enterprise.Common;
using Enterprise.Common.Aop;
using Enterprise.Common.Collections;
using Enterprise.Melnotec.Implementation;

namespace Enterprise.Melnotec.Commands
{
    public abstract class ProductStartStopCommand : MelnotecCommandBase
    {
        private const string StartKeyName = "start";
        private const string StopKeyName = "stop";
        /// <summary>
        /// With the one-second step below, the wait gives up after roughly 120 seconds of polling.
        /// </summary>
        private const int AttemptsCount = 120;
        private static readonly TimeSpan StartupTimeoutGranuality = TimeSpan.FromSeconds(1);

        private readonly string _serviceName;

        protected ProductStartStopCommand([NotEmpty] string serviceName)
            : base(doTreatCommandTimeoutAsFailureOnBreak: true)
        {
            _serviceName = serviceName;
        }

        protected override void ValidateParameters(CommandLineParameters parameters)
        {
            parameters.CheckThatContainsOnlySpecifiedKeys(StartKeyName,
                                                          StopKeyName);
            parameters.CheckThatContainsOnlyOneFromMutuallyExclusiveKeys(StartKeyName,
                                                                         StopKeyName);
        }

        protected override MelnotecCommandResult InternalExecute(CommandLineParameters parameters)
        {
            if (parameters.Keys.ContainsKey(StartKeyName))
            {
                bool couldStartService = new ServiceManager(_serviceName).TryStartService();
                if (couldStartService)
                {
                    // Only start waits on the scanner processes; stop reports as soon as
                    // TryStopService returns.
                    couldStartService = WaitForServiceInitialization();
                }
                return new MelnotecCommandResult(couldStartService
                                                    ? ResultCode.Ok
                                                    : ResultCode.ProductNotReady);
            }
            if (parameters.Keys.ContainsKey(StopKeyName))
            {
                bool couldStopService = new ServiceManager(_serviceName).TryStopService();
                return new MelnotecCommandResult(couldStopService
                                                    ? ResultCode.Ok
                                                    : ResultCode.ProductNotReady);
            }
            throw new ApplicationException("Incorrect command syntax provided");
        }

        protected abstract string AntivirusProcessName { get; }
        protected abstract int ExpectedAntivirusProcessesCount { get; }
        private static readonly TimeSpan AdditionalStartTime = TimeSpan.FromSeconds(10);
        private bool WaitForServiceInitialization()
        {
            int tryCounter = AttemptsCount;
            // The post-decrement runs the body exactly AttemptsCount times, with the counter going
            // 120, 119, and so on down to 1.
            while (tryCounter-- > 0)
            {
                if (IsAntivirusScannerReady())
                {
                    // The extra 10 seconds pass after the count matches and before success is
                    // reported.
                    Thread.Sleep(AdditionalStartTime);
                    return true;
                }
                Thread.Sleep(StartupTimeoutGranuality);
            }
            return false;
        }

        private bool IsAntivirusScannerReady()
        {
            int runningInstancesCount =
                GetAntivirusProcessesCount();
            // The count must match exactly, so more processes than expected also counts as not
            // ready; for example, expecting 2 and finding 3 keeps the loop going.
            return runningInstancesCount == ExpectedAntivirusProcessesCount;
        }

        private int GetAntivirusProcessesCount()
        {
            // The collection of Process objects is disposed once it has been counted.
            using (var processes =
                    new DisposableCollection<Process>(Process.GetProcessesByName(AntivirusProcessName)))
            {
                return processes.Count;
            }
        }
    }
}
