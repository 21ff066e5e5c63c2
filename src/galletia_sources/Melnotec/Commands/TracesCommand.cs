/*
 * Gives the traces base the shared configuration manager and the product's two component ids, av
 * and ap.
 */
using System.Collections.Generic;
using Enterprise.Configuration;

namespace Enterprise.Melnotec.Commands
{
    public sealed class TracesCommand : TracesCommandBase
    {
        public TracesCommand(IConfigurationManager configurationManager)
            : base(configurationManager)
        {
        }

        protected override IEnumerable<string> GetComponentIds()
        {
            return GalletiaProduct.ComponentIds;
        }
    }
}
