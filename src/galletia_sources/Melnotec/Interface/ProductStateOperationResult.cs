namespace Enterprise.Melnotec.Interface
{

    /// <summary>
    /// We use this enum to represent command execution result, which we send to koskop.
    /// </summary>
    public enum ProductStateOperationResult
    {
        /// <summary>
        /// Numbers are set explicitly and are what is sent to koskop; keep them unchanged when
        /// adding members.
        /// </summary>
        Ok = 0, // All is ok, product ready for operating
        Fail = 1,
        ProductNotReady = 2, // Command typically returns this code when components on which scanner depends were disabled.
        ComponentOff = 3,
        ProcessCrash = 4 // Command execution finished unsuccessfully (most probably scanner process crashed).
    }
}
