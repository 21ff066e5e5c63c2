/*
 * Parameter base for operations that produce a report. It adds an IReportBuilder, settable only
 * through its protected constructor, to the command line kept by CommonOperationParameters.
 */
using Enterprise.Melnotec.Implementation;
using Enterprise.Melnotec.Report;

namespace Enterprise.Melnotec.Interface
{
    public class ReportableOperationParameters : CommonOperationParameters
    {
        protected ReportableOperationParameters(CommandLineParameters commandLineParameters, IReportBuilder reportBuilder)
            : base(commandLineParameters)
        {
            ReportBuilder = reportBuilder;
        }

        public IReportBuilder ReportBuilder { get; private set; }
    }
}
