/*
 * Builds every command the shell can run. Each factory method makes a new command and its
 * dependencies on every call, then passes it through Guarded so that all commands share one
 * wrapper name, "melnotec". Commands that work with configuration all receive the single
 * ConfigurationManager this factory holds. The scan, update, license and dumps commands get their
 * own dependencies, built from GalletiaProduct's service name and bases folder.
 */
using Enterprise.Common;
using Enterprise.Common.Threading;
using Enterprise.Configuration;
using Enterprise.Eka.Interfaces.Licensing;
using Enterprise.Melnotec.Commands;
using Enterprise.Melnotec.Interface;
using Enterprise.ObjectStore;
using Enterprise.ScanEngine;
using Enterprise.UpdaterPDK;

namespace Enterprise.Melnotec
{
    public sealed class CommandFactory : ICommandFactory
    {
        private const string MutexName = "melnotec";

        /// <summary>
        /// One instance per factory, shared by the traces, safescan, debug-mode, silent-detect and
        /// product-info commands, so all of them act on the same configuration object.
        /// </summary>
        private readonly ConfigurationManager _configurationManager = new ConfigurationManager();

        public IMelnotecCommand CreateScanCommand()
        {
            // The scan command runs its work through a TimeoutingExecuter over the thread pool,
            // reaches the scan engine by service name and bases folder, and keeps objects in
            // memory. A fresh set of these is built on each call.
            return Guarded(new ScanCommand(
                new TimeoutingExecuter(new ThreadPooledJobExecuter(), new CurrentTimeProvider()),
                new ScanEngineClient(GalletiaProduct.ServiceName, GalletiaProduct.BasesFolder),
                new MemoryObjectStore()));
        }

        public IMelnotecCommand CreateUpdateCommand()
        {
            return Guarded(new UpdateCommand(new BasesUpdater(GalletiaProduct.BasesFolder)));
        }

        public IMelnotecCommand CreateLicenseCommand()
        {
            return Guarded(new LicenseCommand(new LicensingService()));
        }

        public IMelnotecCommand CreateProductStateCommand()
        {
            return Guarded(new ProductStateCommand());
        }

        public IMelnotecCommand CreateTracesCommand()
        {
            return Guarded(new TracesCommand(_configurationManager));
        }

        public IMelnotecCommand CreateDumpsCommand()
        {
            return Guarded(new DumpsCommand(new[] { new ApplicationDescription(GalletiaProduct.ServiceName, false, true) }));
        }

        public IMelnotecCommand CreateProductStartStopCommand()
        {
            return Guarded(new GalletiaStartStopCommand());
        }

        public IMelnotecCommand CreateSetSafescanModeCommand()
        {
            return Guarded(new SafescanCommand(_configurationManager));
        }

        public IMelnotecCommand CreateCompIdCommand()
        {
            return Guarded(new CompIdCommand());
        }

        public IMelnotecCommand CreateEnableDebugModeCommand()
        {
            return Guarded(new EnableDebugModeCommand(_configurationManager));
        }

        public IMelnotecCommand CreateSilentDetectCommand()
        {
            return Guarded(new SilentDetectCommand(_configurationManager));
        }

        public IMelnotecCommand CreateProductInfoCommand()
        {
            return Guarded(new ProductInfoCommand(_configurationManager));
        }

        /// <summary>
        /// Every factory method routes through here, so each command is wrapped with the same
        /// constant name rather than a name of its own.
        /// </summary>
        private static IMelnotecCommand Guarded(IMelnotecCommand command)
        {
            return new MelnotecCommandAlreadyRunningGuardWrapper(command, MutexName);
        }
    }
}
