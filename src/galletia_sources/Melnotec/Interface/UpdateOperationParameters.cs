/*
 * Parameters for an update operation: the command line plus the URI string naming where updates
 * come from.
 */
using Enterprise.Melnotec.Implementation;

namespace Enterprise.Melnotec.Interface
{
    public sealed class UpdateOperationParameters : CommonOperationParameters
    {
        public UpdateOperationParameters(CommandLineParameters commandLineParameters, string updateSourceUri)
            : base(commandLineParameters)
        {
            UpdateSourceUri = updateSourceUri;
        }

        public string UpdateSourceUri { get; private set; }
    }
}
