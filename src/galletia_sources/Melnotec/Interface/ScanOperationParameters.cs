/*
 * Parameters for a scan operation: the command line and report builder from the base type, plus
 * the sequence of items to scan and the indicator the scan consults for abortion requests. The
 * properties have no setters, so they are fixed once the constructor assigns them.
 */
using System.Collections.Generic;
using Enterprise.Melnotec.Commands;
using Enterprise.Melnotec.Implementation;
using Enterprise.Melnotec.Report;

namespace Enterprise.Melnotec.Interface
{
    public sealed class ScanOperationParameters : ReportableOperationParameters
    {
        public ScanOperationParameters(CommandLineParameters commandLineParameters,
                                       IReportBuilder reportBuilder,
                                       IEnumerable<string> itemsToScan,
                                       IAbortionRequestIndicator abortionRequestIndicator)
            : base(commandLineParameters, reportBuilder)
        {
            // The sequence is stored as given, so a lazy sequence is enumerated only by whoever
            // reads ItemsToScan.
            ItemsToScan = itemsToScan;
            AbortionRequestIndicator = abortionRequestIndicator;
        }

        public IEnumerable<string> ItemsToScan { get; }
        public IAbortionRequestIndicator AbortionRequestIndicator { get; }
    }
}
