// Stand-in for the client of the product's scan engines, which run in its service: it finds the signatures of a
// component's bases (<bases folder>/<component>.txt) in a text, and like a client of the service it fails with
// EndpointNotFoundException while the service doesn't run.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;

namespace Enterprise.ScanEngine
{
    public sealed class ScanEngineClient
    {
        private readonly string _serviceName;
        private readonly string _basesFolder;
        private readonly Dictionary<string, Signature[]> _bases = new Dictionary<string, Signature[]>();

        public ScanEngineClient(string serviceName, string basesFolder)
        {
            _serviceName = serviceName;
            _basesFolder = basesFolder;
        }

        public IEnumerable<Signature> Find(string componentId, string text)
        {
            return GetBases(componentId).Where(signature => text.Contains(signature.Text, StringComparison.Ordinal));
        }

        private Signature[] GetBases(string componentId)
        {
            if (!_bases.TryGetValue(componentId, out Signature[] signatures))
            {
                if (Process.GetProcessesByName(_serviceName).Length == 0)
                {
                    throw new EndpointNotFoundException($"The service {_serviceName} is not running.");
                }
                signatures = File.ReadAllLines(Path.Combine(_basesFolder, componentId + ".txt"))
                    .Select(Signature.Parse)
                    .Where(signature => signature != null)
                    .ToArray();
                _bases.Add(componentId, signatures);
            }
            return signatures;
        }
    }
}
