// Stand-in for LicenseOperationStatus of the maker's Enterprise.Eka.Interfaces.Licensing library.
namespace Enterprise.Eka.Interfaces.Licensing
{
    public enum LicenseOperationStatus
    {
        KeyAdded,
        Failed
    }
}
