/*
 * Writes a tab-separated scan report and keeps every reported item so it can close with totals.
 * Each item is stored first and then written as one line; derived classes decide the result text,
 * the verdict and which results count as detections. WriteScanningStatistics reads the stored
 * items, so it covers only items written before it is called. The caption and statistics blocks
 * are comment lines starting with "; ", framed by section markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Enterprise.Common;
using Enterprise.Common.Collections;
using Enterprise.Common.Melnotec;
using Enterprise.Melnotec.Implementation;

namespace Enterprise.Melnotec.Report
{
    public abstract class ReportBuilderBase : IReportBuilder
    {
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";
        private const string OvertimedMessage = "overtime";

        /// <summary>
        /// Destination for every line; the builder only writes to it and never closes it.
        /// </summary>
        private readonly IReportWriter _reportWriter;
        /// <summary>
        /// An item is flagged as overtime only when its time strictly exceeds this limit: with a
        /// limit of 5 s, 5 s is not flagged but 5.001 s is.
        /// </summary>
        private readonly TimeSpan _maxTime;
        /// <summary>
        /// Filled by WriteReportItemInformation and never cleared, so one builder accumulates
        /// statistics for its whole lifetime.
        /// </summary>
        private readonly IList<ReportItem> _scannedItems;

        protected ReportBuilderBase(IReportWriter reportWriter, TimeSpan maxTime)
        {
            _reportWriter = reportWriter;
            _maxTime = maxTime;
            _scannedItems = new List<ReportItem>();
        }

        public void WriteReportItemInformation(ReportItem item)
        {
            // The item is stored before its line is built, so if the result mapping throws for an
            // unhandled result, the item still counts in the statistics.
            _scannedItems.Add(item);
            // Columns are date, object, result text, verdict, time spent, detect type and the
            // overtime flag; the flag column stays empty when the limit is not exceeded.
            _reportWriter.WriteLine(string.Join("\t", item.ScanDate.ToString(DateFormat), item.ScanObject, GetScanResult(item.ScanResult), GetScanVerdict(item), item.TimeSpent.ToString(), item.DetectType, item.TimeSpent > _maxTime? OvertimedMessage: string.Empty));
        }

        public void WriteReportCaption(CommandLineParameters parameters)
        {
            WriteSectionBegin("Settings");
            _reportWriter.WriteLine("; Objects to scan: " + parameters.Items.JoinToString(","));
            _reportWriter.WriteLine("; Commands: " + parameters);
            WriteSectionEnd();
        }

        public void WriteScanningStatistics()
        {
            WriteSectionBegin("Statistics");

            DateTime finishTime = DateTime.Now;
            // With no items, the start falls back to the finish time so the report shows a
            // zero-length run.
            DateTime startTime = _scannedItems.Any() ? _scannedItems.Min(item => item.ScanDate) : finishTime;
            // Total time is the sum of per-item times, not the wall-clock span; items scanned in
            // parallel can make it exceed Finish minus Start.
            TimeSpan totalTime = TimeSpan.FromTicks(_scannedItems.Sum(item => item.TimeSpent.Ticks));
            int total = _scannedItems.Count();
            int detected = _scannedItems.Count(item => IsDetected(item.ScanResult));
            int otherTechnologyDetected = _scannedItems.Count(item => IsDetectedByOtherTechnology(item.ScanResult));
            int passwordProtected = _scannedItems.Count(item => item.ScanResult == MelnotecResult.ArchivePassword);
            // Password-protected archives count as OK here, so with 3 OK and 2 password items
            // Total_ok is 5 and Password protected is 2.
            int okTotal = _scannedItems.Count(item => item.ScanResult == MelnotecResult.OK) + passwordProtected;
            int errors = _scannedItems.Count(item => item.ScanResult.IsErroneous());

            _reportWriter.WriteLine("; Time Start: " + startTime.ToString(DateFormat));
            _reportWriter.WriteLine("; Time Finish: " + finishTime.ToString(DateFormat));
            _reportWriter.WriteLine("; Total time spent: " + totalTime);
            _reportWriter.WriteLine("; Processed_objects: " + total);
            _reportWriter.WriteLine("; Total_ok: " + okTotal);
            _reportWriter.WriteLine("; Total_detected: " + detected);
            _reportWriter.WriteLine("; Total_other_tech : " + otherTechnologyDetected);
            _reportWriter.WriteLine("; Password protected: " + passwordProtected);
            _reportWriter.WriteLine("; Errors: " + errors);

            WriteSectionEnd();
        }

        public bool IsDetected(ReportItem item)
        {
            return IsDetected(item.ScanResult);
        }

        /// <summary>
        /// Only builders that separate their own detections from another technology's override
        /// this; by default the other-technology total is zero.
        /// </summary>
        protected virtual bool IsDetectedByOtherTechnology(MelnotecResult scanResult)
        {
            return false;
        }

        /// <summary>
        /// Only OK, FatalError, ThreateningError and Interrupted map here; derived builders must
        /// handle any other result they may receive before calling this.
        /// </summary>
        protected virtual string GetScanResult(MelnotecResult scanResult)
        {
            switch (scanResult)
            {
                case MelnotecResult.OK:
                    return ScanResult.Ok;
                case MelnotecResult.FatalError:
                    return ScanResult.ProcessingError;
                case MelnotecResult.ThreateningError:
                    return ScanResult.Timeout;
                case MelnotecResult.Interrupted:
                    return ScanResult.Cancelled;
                default:
                    throw new InvalidEnumValueException(scanResult);
            }
        }

        protected abstract string GetScanVerdict(ReportItem item);

        protected abstract bool IsDetected(MelnotecResult scanResult);

        private void WriteSectionBegin(object sectionName)
        {
            _reportWriter.WriteLine("; --- " + sectionName + " ---");
        }

        private void WriteSectionEnd()
        {
            _reportWriter.WriteLine("; ------------------");
        }
    }
}
