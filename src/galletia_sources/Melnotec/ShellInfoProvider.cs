/*
 * Tells the shell which flags it accepts and which service name belongs to the product.
 */
using Enterprise.Melnotec.Implementation;
using Enterprise.Melnotec.Interface;

namespace Enterprise.Melnotec
{
    public sealed class ShellInfoProvider : IShellInfoProvider
    {
        /// <summary>
        /// Fourteen flags: on, off and clear; four scan kinds; license check and delete; create;
        /// product start, stop and light; and parallel.
        /// </summary>
        public string[] Flags { get; } =
        {
            CommandLineConstants.FlagOn,
            CommandLineConstants.FlagOff,
            CommandLineConstants.FlagClear,
            CommandLineConstants.FlagScanAv,
            CommandLineConstants.FlagScanAp,
            CommandLineConstants.FlagScanWmuf,
            CommandLineConstants.FlagScanEml,
            CommandLineConstants.FlagLicenseModeCheck,
            CommandLineConstants.FlagLicenseModeDelete,
            CommandLineConstants.FlagCreate,
            CommandLineConstants.FlagProductStart,
            CommandLineConstants.FlagProductStop,
            CommandLineConstants.FlagProductLight,
            CommandLineConstants.Parallel
        };

        public string SecurityServiceName
        {
            // Matches GalletiaProduct's service name, so Program's break handler is keyed to the
            // galletia service.
            get { return GalletiaProduct.ServiceName; }
        }
    }
}
