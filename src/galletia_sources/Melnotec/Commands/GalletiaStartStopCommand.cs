/*
 * Points the start/stop base at the galletia service and expects exactly one process with that
 * same name.
 */
namespace Enterprise.Melnotec.Commands
{
    public sealed class GalletiaStartStopCommand : ProductStartStopCommand
    {
        public GalletiaStartStopCommand()
            : base(GalletiaProduct.ServiceName)
        {
        }

        protected override string AntivirusProcessName
        {
            get { return GalletiaProduct.ServiceName; }
        }

        protected override int ExpectedAntivirusProcessesCount
        {
            get { return 1; }
        }
    }
}
