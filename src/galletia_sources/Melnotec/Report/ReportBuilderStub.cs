/*
 * IReportBuilder whose methods all do nothing, for runs where no report should be produced.
 */
using Enterprise.Melnotec.Implementation;

namespace Enterprise.Melnotec.Report
{
    public sealed class ReportBuilderStub : IReportBuilder
    {
        public void WriteReportItemInformation(ReportItem item)
        {
        }

        public void WriteReportCaption(CommandLineParameters parameters)
        {
        }

        public void WriteScanningStatistics()
        {
        }
    }
}
