// Stand-in for ServiceManager of the maker's Enterprise.Common library: starts the product's service from the
// product folder and stops it with SIGTERM, as this machine has no service control manager.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Enterprise.Common.Collections;
using Enterprise.Common.Helpers;

namespace Enterprise.Common
{
    public sealed class ServiceManager
    {
        private const int TerminateSignal = 15;
        private static readonly TimeSpan StopTimeout = TimeSpan.FromSeconds(30);

        private readonly string _serviceName;

        public ServiceManager(string serviceName)
        {
            _serviceName = serviceName;
        }

        public bool TryStartService()
        {
            string executablePath = Path.Combine(PathHelper.GetExecutingAssemblyDirectoryName(), _serviceName);
            if (Process.GetProcessesByName(_serviceName).Length > 0)
            {
                return true;
            }

            if (!File.Exists(executablePath))
            {
                return false;
            }

            using (Process.Start(executablePath))
            {
                return true;
            }
        }

        public bool TryStopService()
        {
            using (var processes = new DisposableCollection<Process>(Process.GetProcessesByName(_serviceName)))
            {
                processes.ForEach(process => Kill(process.Id, TerminateSignal));
                return processes.All(process => process.WaitForExit(StopTimeout));
            }
        }

        [DllImport("libc", EntryPoint = "kill")]
        private static extern int Kill(int processId, int signal);
    }
}
