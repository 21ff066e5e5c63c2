// Stand-in for LicenseOperationStatusCode of the maker's Enterprise.Eka.Interfaces.Licensing library.
namespace Enterprise.Eka.Interfaces.Licensing
{
    public enum LicenseOperationStatusCode
    {
        LicenseFileNotFoundOrEmpty,
        LicenseDoesntExist,
        KeyMismatch,
        InvalidSignature,
        ActivationKeyCorrupted,
        LicenseKeyCorrupted,
        ActivationKeyBlacklisted
    }
}
