/*
 * Parameters for a license operation: the command line plus the name of the license file to use.
 */
using Enterprise.Melnotec.Implementation;

namespace Enterprise.Melnotec.Interface
{
    public class LicenseOperationParameters : CommonOperationParameters
    {
        public LicenseOperationParameters(CommandLineParameters commandLineParameters, string licenseFileName)
            : base(commandLineParameters)
        {
            LicenseFileName = licenseFileName;
        }

        public string LicenseFileName { get; private set; }
    }
}
