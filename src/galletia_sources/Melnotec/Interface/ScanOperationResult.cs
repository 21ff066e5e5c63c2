namespace Enterprise.Melnotec.Interface
{
    /// <summary>
    /// We use this enum to represent detection result and send it to koskop.
    /// This enum MUST BE IN SYNC with ResultCode enum.
    /// </summary>
    public enum ScanOperationResult
    {
        Ok,
        /// <summary>
        /// Ok is 0 and AllDetection is 1; the rest follow in order, so Fail is 7, Cancelled 8 and
        /// ProductNotReady 9.
        /// </summary>
        AllDetection = 1,
        PartialDetection,
        ProcessingErrors,
        CommandNotSupported,
        InvalidPath,
        UncategorizedFiles,
        Fail,
        Cancelled,
        ProductNotReady,
    }
}
