namespace Enterprise.Melnotec.Interface
{
    /// <summary>
    /// This enum MUST BE IN SYNC with ResultCode enum.
    /// </summary>
    public enum UpdateOperationResult
    {
        /// <summary>
        /// Values are explicit so reordering members never changes a number.
        /// </summary>
        Ok = 0,
        NothingToUpdate = 1,
        RebootIsNeeded = 2,
        LicensingError = 3,
        UpdateFailed = 4,
        BasesCorrupted = 5
    }
}
