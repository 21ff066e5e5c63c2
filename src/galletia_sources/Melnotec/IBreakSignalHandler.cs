namespace Enterprise.Melnotec
{
    // <summary>
    // Defines interface for receiving break signals. Break signal represents request to stop executing command.
    // </summary>
    // <remarks>This interface is intended to be implemented by service class which launches e.g. melnotec executions.</remarks>
    public interface IBreakSignalHandler
    {
        // <summary>
        // Requests handler to break.
        // </summary>
        // <param name="doRestartService">if true service must be restarted.</param>
        // <param name="doTreatCommandTimeoutAsFailure">If true commmand timeout is treated same way as failure (and service restarted if required).</param>
        void Break(bool doRestartService, bool doTreatCommandTimeoutAsFailure);

        // <summary>
        // Waits until last critical operation. Must be called by service class before it completely shun down.
        // </summary>
        void WaitForCriticalOperationsToComplete();
    }
}
