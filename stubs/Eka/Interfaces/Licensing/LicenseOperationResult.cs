// Stand-in for LicenseOperationResult of the maker's Enterprise.Eka.Interfaces.Licensing library.
namespace Enterprise.Eka.Interfaces.Licensing
{
    public sealed class LicenseOperationResult
    {
        public LicenseOperationResult(LicenseOperationStatus status, LicenseOperationStatusCode statusCode)
        {
            Status = status;
            StatusCode = statusCode;
        }

        public LicenseOperationStatus Status { get; }

        public LicenseOperationStatusCode StatusCode { get; }
    }
}
