/*
 * Declares the scan-report contracts: a scanner type with two values, a line sink, and a builder
 * that writes a caption from command-line parameters, per-item details and final statistics.
 */
namespace Enterprise.Melnotec.Report
{
    using Enterprise.Melnotec.Implementation;

    public enum AntiphishingScannerType
    {
        Antiphishing,
        Wmuf,
    }

    public interface IReportWriter
    {
        void WriteLine(string message);
    }

    public interface IReportBuilder
    {
        void WriteReportItemInformation(ReportItem item);

        void WriteReportCaption(CommandLineParameters parameters);

        void WriteScanningStatistics();
    }
}
