/*
 * Outcomes of license operations. The values are implicit, from Ok as 0 to InvalidPath as 7.
 */
namespace Enterprise.Melnotec.Interface
{
    public enum LicenseOperationResultCode
    {
        Ok,
        NoLicense,
        CommandNotSupported,
        Fail,
        KeyCorrupted,
        KeyIsBlacklisted,
        KeyNotMatch,
        InvalidPath
    }
}
