/*
 * Reports antispam scans, where only SpamDetected counts as a detection; every other result uses
 * the base mapping of result text.
 */
using Enterprise.Common.Melnotec;

namespace Enterprise.Melnotec.Report
{
    public class AntispamReportBuilder : ReportBuilderBase
    {
        public AntispamReportBuilder(IReportWriter reportWriter, System.TimeSpan maxTime)
            : base(reportWriter, maxTime)
        {
        }

        protected override string GetScanVerdict(ReportItem item)
        {
            // The verdict name is left out only for erroneous results, so a clean OK item still
            // shows its verdict name.
            return item.ScanResult.IsErroneous() ? string.Empty : item.VerdictName;
        }

        protected override bool IsDetected(MelnotecResult scanResult)
        {
            return scanResult == MelnotecResult.SpamDetected;
        }

        protected override string GetScanResult(MelnotecResult scanResult)
        {
            return IsDetected(scanResult) ? ScanResult.Detected : base.GetScanResult(scanResult);
        }
    }
}
