/*
 * Immutable record of one scan outcome: its date, time spent, result, and optional verdict,
 * detection type and scanned object. The last three default to empty strings.
 */
using System;
using Enterprise.Common.Melnotec;

namespace Enterprise.Melnotec.Report
{
    public sealed class ReportItem
    {
        public ReportItem(
            DateTime scanDate,
            TimeSpan timeSpent,
            MelnotecResult scanResult,
            string verdictName = "",
            string detectType = "",
            string scanObject = "")
        {
            ScanResult = scanResult;
            DetectType = detectType;
            ScanObject = scanObject;
            ScanDate = scanDate;
            TimeSpent = timeSpent;
            VerdictName = verdictName;
        }

        public DateTime ScanDate { get; }
        public string ScanObject { get; }
        public MelnotecResult ScanResult { get; }
        public string VerdictName { get; }
        public TimeSpan TimeSpent { get; }
        public string DetectType { get; }
    }
}
