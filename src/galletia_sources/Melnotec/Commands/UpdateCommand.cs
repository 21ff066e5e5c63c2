/*
 * Updates both component bases from one source URI and exposes the updater's reports.
 */
using System.Linq;
using Enterprise.Melnotec.Interface;
using Enterprise.UpdaterPDK;

namespace Enterprise.Melnotec.Commands
{
    public sealed class UpdateCommand : UpdateCommandBase
    {
        private readonly BasesUpdater _basesUpdater;

        public UpdateCommand(BasesUpdater basesUpdater)
        {
            _basesUpdater = basesUpdater;
        }

        protected override UpdateOperationResult Update(UpdateOperationParameters parameters)
        {
            // Both Update calls run before Combine is invoked, av first and ap second. The ap
            // update therefore still runs when the av result reports failure.
            return _basesUpdater.Update(GalletiaProduct.AntimalwareComponentId, parameters.UpdateSourceUri)
                .Combine(_basesUpdater.Update(GalletiaProduct.AntiphishingComponentId, parameters.UpdateSourceUri));
        }

        protected override string[] GetUpdateReports()
        {
            // ToArray copies the reports as they stand at the moment of the call.
            return _basesUpdater.Reports.ToArray();
        }
    }
}
