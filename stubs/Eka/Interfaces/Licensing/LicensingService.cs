// Stand-in for the product's licence service, which can't be had here: it refuses every key file and never holds an
// active key. No file, setting or date makes it accept one.
using System.IO;

namespace Enterprise.Eka.Interfaces.Licensing
{
    public sealed class LicensingService
    {
        public LicenseOperationResult AddKey(string keyFileName)
        {
            if (!File.Exists(keyFileName))
            {
                throw new FileNotFoundException("License key file not found.", keyFileName);
            }

            return new LicenseOperationResult(
                LicenseOperationStatus.Failed,
                new FileInfo(keyFileName).Length == 0
                    ? LicenseOperationStatusCode.LicenseFileNotFoundOrEmpty
                    : LicenseOperationStatusCode.InvalidSignature);
        }

        public LicenseOperationResult CheckActiveKey()
        {
            return new LicenseOperationResult(LicenseOperationStatus.Failed, LicenseOperationStatusCode.LicenseDoesntExist);
        }

        public LicenseOperationResult RemoveActiveKey()
        {
            return CheckActiveKey();
        }
    }
}
