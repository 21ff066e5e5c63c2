/*
 * Reports general scans in which virus, spam and risk results are detections shown with their
 * verdict name. A password-protected archive reports as PasswordProtected, and other results use
 * the base mapping. The detection set is listed twice, in IsDetected and NeedVerdictName, so both
 * lists must change together to keep hits and verdict names in step.
 */
using Enterprise.Common.Melnotec;

namespace Enterprise.Melnotec.Report
{
    public class CommonReportBuilder : ReportBuilderBase
    {
        public CommonReportBuilder(IReportWriter reportWriter, System.TimeSpan maxTime)
            : base(reportWriter, maxTime)
        {
        }

        protected override string GetScanVerdict(ReportItem item)
        {
            if (!NeedVerdictName(item.ScanResult))
            {
                return string.Empty;
            }

            return item.VerdictName;
        }

        protected override bool IsDetected(MelnotecResult scanResult)
        {
            return scanResult == MelnotecResult.VirusDetected ||
                scanResult == MelnotecResult.SpamDetected ||
                scanResult == MelnotecResult.RiskDetected;
        }

        protected override string GetScanResult(MelnotecResult scanResult)
        {
            switch (scanResult)
            {
                // Handled before the base mapping because the base switch has no case for
                // ArchivePassword and would throw.
                case MelnotecResult.ArchivePassword:
                    return ScanResult.PasswordProtected;
                case MelnotecResult.SpamDetected:
                case MelnotecResult.RiskDetected:
                case MelnotecResult.VirusDetected:
                    return ScanResult.Detected;
                default:
                    break;
            }

            return base.GetScanResult(scanResult);
        }

        /// <summary>
        /// Covers the same three results as IsDetected, so a verdict name appears exactly on
        /// detected items.
        /// </summary>
        private static bool NeedVerdictName(MelnotecResult melnotecResult)
        {
            return melnotecResult == MelnotecResult.RiskDetected
                || melnotecResult == MelnotecResult.SpamDetected
                || melnotecResult == MelnotecResult.VirusDetected;
        }
    }
}
