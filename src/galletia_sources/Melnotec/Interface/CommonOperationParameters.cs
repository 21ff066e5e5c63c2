/*
 * Base type for the parameter objects passed to operations. Its protected constructor allows only
 * derived types to create it, each carrying the parsed command line.
 */
using Enterprise.Melnotec.Implementation;

namespace Enterprise.Melnotec.Interface
{
    public class CommonOperationParameters
    {
        protected CommonOperationParameters(CommandLineParameters commandLineParameters)
        {
            CommandLineParameters = commandLineParameters;
        }

        public CommandLineParameters CommandLineParameters { get; private set; }
    }
}
