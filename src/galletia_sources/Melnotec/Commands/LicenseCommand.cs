/*
 * Adapts the licensing service to the license command base, and each operation calls the service
 * once. Check and remove turn the service's result into the shell's result code. Add returns the
 * service's own result type unchanged.
 */
using Enterprise.Eka.Interfaces.Licensing;
using Enterprise.Melnotec.Interface;

using LicenseOperationResult = Enterprise.Melnotec.Interface.LicenseOperationResult;

namespace Enterprise.Melnotec.Commands
{
    public sealed class LicenseCommand : LicenseCommandBase
    {
        private readonly LicensingService _licensingService;

        public LicenseCommand(LicensingService licensingService)
        {
            _licensingService = licensingService;
        }

        protected override LicenseOperationResult CheckLicense()
        {
            return new LicenseOperationResult(ToResultCode(_licensingService.CheckActiveKey()));
        }

        protected override Eka.Interfaces.Licensing.LicenseOperationResult AddLicense(LicenseOperationParameters parameters)
        {
            return _licensingService.AddKey(parameters.LicenseFileName);
        }

        protected override LicenseOperationResultCode RemoveLicense()
        {
            return ToResultCode(_licensingService.RemoveActiveKey());
        }

        /// <summary>
        /// Only LicenseDoesntExist maps to NoLicense. Every other status code, whatever it is, maps
        /// to Fail.
        /// </summary>
        private static LicenseOperationResultCode ToResultCode(Eka.Interfaces.Licensing.LicenseOperationResult result)
        {
            return result.StatusCode == LicenseOperationStatusCode.LicenseDoesntExist
                ? LicenseOperationResultCode.NoLicense
                : LicenseOperationResultCode.Fail;
        }
    }
}
