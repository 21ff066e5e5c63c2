/*
 * Builds scan report lines for two scanner kinds that share the same phishing and web-threat
 * results, with the scanner type chosen at construction deciding which results count as its own
 * detections. Antiphishing owns PhishingOffline and PhishingHeuristicOffline and treats
 * WebThreatMitigationOffline as another technology's find; Wmuf swaps the two sets. Own detections
 * report as Detected, the other technology's as Undefined, and every remaining result goes to the
 * base mapping. The verdict code depends only on the result, not on the scanner type.
 */
using System;

using Enterprise.Common;
using Enterprise.Common.Melnotec;

namespace Enterprise.Melnotec.Report
{
    public sealed class AntiphishingReportBuilder : ReportBuilderBase
    {
        private readonly AntiphishingScannerType _scannerType;

        public AntiphishingReportBuilder(IReportWriter reportWriter, TimeSpan maxTime, AntiphishingScannerType scannerType)
            : base(reportWriter, maxTime)
        {
            _scannerType = scannerType;
        }

        protected override string GetScanResult(MelnotecResult scanResult)
        {
            // The own-detection check runs first and throws on an unknown scanner type, so such a
            // builder fails on every item rather than reaching the base mapping.
            if (IsDetected(scanResult))
            {
                return ScanResult.Detected;
            }

            // A detection by the other technology is neither a hit nor a clean result here, so it
            // reports as Undefined instead of reaching the base switch, which would throw for
            // these values.
            if (IsDetectedByOtherTechnology(scanResult))
            {
                return ScanResult.Undefined;
            }

            return base.GetScanResult(scanResult);
        }

        protected override string GetScanVerdict(ReportItem item)
        {
            switch (item.ScanResult)
            {
                case MelnotecResult.PhishingOffline:
                    return "determ_ap";
                case MelnotecResult.PhishingHeuristicOffline:
                    return "heuristic_ap";
                case MelnotecResult.WebThreatMitigationOffline:
                    return "offline_wmuf";
                default:
                    // Results with no phishing or web-threat meaning, including OK and errors, get
                    // an empty verdict column.
                    return string.Empty;
            }
        }

        protected override bool IsDetected(MelnotecResult scanResult)
        {
            switch (_scannerType)
            {
                case AntiphishingScannerType.Antiphishing:
                    return scanResult == MelnotecResult.PhishingOffline || scanResult == MelnotecResult.PhishingHeuristicOffline;
                case AntiphishingScannerType.Wmuf:
                    return scanResult == MelnotecResult.WebThreatMitigationOffline;
                default:
                    throw new InvalidEnumValueException(_scannerType);
            }
        }

        protected override bool IsDetectedByOtherTechnology(MelnotecResult scanResult)
        {
            switch (_scannerType)
            {
                case AntiphishingScannerType.Antiphishing:
                    return scanResult == MelnotecResult.WebThreatMitigationOffline;
                case AntiphishingScannerType.Wmuf:
                    return scanResult == MelnotecResult.PhishingOffline || scanResult == MelnotecResult.PhishingHeuristicOffline;
                default:
                    throw new InvalidEnumValueException(_scannerType);
            }
        }
    }
}
