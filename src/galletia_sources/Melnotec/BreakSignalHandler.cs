/*
 * Handles a console break while a command runs, and ends the process within a 60-second budget
 * measured from the moment Break is called. When a service restart is requested, the restart runs
 * under _criticalOperationsLock. It is skipped if the main thread has already set
 * _isMainThreadReadyForExit. After the restart, the handler waits for that flag and exits from
 * inside the lock with a code based on the restart result. WaitForCriticalOperationsToComplete,
 * run by the main thread, first sets the flag and then briefly takes the same lock, so it blocks
 * while a restart holds it. Without a restart, Break sleeps out the remaining budget and then
 * exits.
 */
using System;
using System.Threading;
using Enterprise.Common;
using Enterprise.Common.Threading;
using Enterprise.Melnotec.Implementation;

namespace Enterprise.Melnotec
{
    [Concurrent]
    public sealed class BreakSignalHandler : IBreakSignalHandler
    {
        /// <summary>
        /// Total time Break may spend, covering the service restart, the wait for the main thread,
        /// and the final sleep.
        /// </summary>
        private static readonly TimeSpan BreakTimeout = TimeSpan.FromSeconds(60);
        private readonly object _criticalOperationsLock = new object();
        private readonly ServiceManager _serviceManager;
        private readonly ITimeoutingExecuter _timeoutingExecuter;
        /// <summary>
        /// Written by the main thread and polled by the break thread without a lock, so it is
        /// volatile to make the write visible across threads.
        /// </summary>
        private volatile bool _isMainThreadReadyForExit;

        public BreakSignalHandler(string securityServiceName, ITimeoutingExecuter timeoutingExecuter)
        {
            _timeoutingExecuter = timeoutingExecuter;
            _serviceManager = new ServiceManager(securityServiceName);
        }

        public void Break(bool doRestartService, bool doTreatCommandTimeoutAsFailure)
        {
            CountdownTimer countdownTimer = new CountdownTimer(BreakTimeout);

            if (doRestartService)
            {
                // Environment.Exit inside this call does not return, so execution continues below
                // only when the main thread had already set the ready flag.
                TryRestartServiceGuarded(countdownTimer);
            }

            // Whatever budget remains is slept out. For example, with doRestartService false, the
            // process waits about 60 s before exiting.
            Thread.Sleep(countdownTimer.GetNonNegativeRemainingTime());
            // Without a restart, doTreatCommandTimeoutAsFailure alone chooses between
            // CommandTimeout and UserAbort.
            ExitProcess(doTreatCommandTimeoutAsFailure ? ResultCode.CommandTimeout : ResultCode.UserAbort);
        }

        public void WaitForCriticalOperationsToComplete()
        {
            // The flag is set before taking the lock. A break thread already inside the lock,
            // polling this flag, can then finish instead of waiting out the whole budget.
            _isMainThreadReadyForExit = true;

            // Synchronize on _criticalOperationsLock to wait until the break handler has finished critical operations
            Monitor.Enter(_criticalOperationsLock);
            // If the break thread holds the lock and then calls Environment.Exit, Monitor.Enter
            // here never returns.
            Monitor.Exit(_criticalOperationsLock);
        }

        private static void ExitProcess(ResultCode resultCode)
        {
            int resultCodeValue = (int)resultCode;
            // The integer code is printed before exiting, in the same "Result code" form that
            // Shell prints on a normal return.
            Console.WriteLine($"Result code: {resultCodeValue}");
            Environment.Exit(resultCodeValue);
        }

        private void TryRestartServiceGuarded(CountdownTimer countdownTimer)
        {
            lock (_criticalOperationsLock)
            {
                // Once the main thread has declared itself ready to exit, no restart is started.
                if (_isMainThreadReadyForExit)
                {
                    return;
                }

                // The restart gets only the time left on the countdown. A false result covers a
                // failed stop or start, an exception, or the fallback value false passed to
                // TryExecute.
                bool serviceStopped = TryRestartServiceWithTimeout(countdownTimer.GetNonNegativeRemainingTime());
                WaitForMainThreadToExecuteEpilogueCode(countdownTimer);
                // The process exits while still holding the lock. UserAbort means the service was
                // stopped and started again; anything else reports CommandTimeout.
                ExitProcess(serviceStopped ? ResultCode.UserAbort : ResultCode.CommandTimeout);
            }
        }

        private bool TryRestartServiceWithTimeout(TimeSpan timeout)
        {
            return _timeoutingExecuter.TryExecute(TryRestartService, timeout, () => false);
        }

        private bool TryRestartService()
        {
            // The && short-circuits, so the service is not started when stopping it fails. The
            // exception handler prints the exception and reports failure as false.
            return ExceptionHandling.CriticalExceptionSafeHandle(
                () => _serviceManager.TryStopService() && _serviceManager.TryStartService(),
                exception =>
                {
                    Console.WriteLine($"Exception was thrown: {exception}");
                    return false;
                });
        }

        // We cannot execute main thread epilogue code concurrently with current command break epilogue code
        // Therefore we should wait until main thread finishes executing its epilogue code
        private void WaitForMainThreadToExecuteEpilogueCode(CountdownTimer countdownTimer)
        {
            TimeSpan pollInterval = TimeSpan.FromSeconds(1);

            // Loops until the main thread sets the flag. While more than one second of budget
            // remains, each pass sleeps one second.
            while (_isMainThreadReadyForExit == false)
            {
                if (countdownTimer.GetNonNegativeRemainingTime() > pollInterval)
                {
                    Thread.Sleep(pollInterval);
                }
            }
        }
    }
}
