/*
 * Scans each object named on the command line with the scan engine, writes one report item per
 * object and sums the items up in one overall result. The scan-mode flag decides what is scanned
 * and by which component. With the eml flag a file's text goes to the antimalware component, and
 * only spam signatures count. With av a file's text goes to the antimalware component. With ap a
 * mail's subject, body and attachments go to the antiphishing component, and with wmuf the object,
 * wrapped as a URL in MIME, goes to the antiphishing component.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Enterprise.Common.Melnotec;
using Enterprise.Common.Threading;
using Enterprise.Melnotec.Implementation;
using Enterprise.Melnotec.Implementation.Antiphishing;
using Enterprise.Melnotec.Interface;
using Enterprise.Melnotec.Report;
using Enterprise.ObjectStore;
using Enterprise.ScanEngine;

namespace Enterprise.Melnotec.Commands
{
    public sealed class ScanCommand : ScanCommandBase
    {
        private readonly ScanEngineClient _scanEngine;
        private readonly IObjectStore _objectStore;

        public ScanCommand(ITimeoutingExecuter timeoutingExecuter, ScanEngineClient scanEngine, IObjectStore objectStore)
            : base(timeoutingExecuter)
        {
            _scanEngine = scanEngine;
            _objectStore = objectStore;
        }

        protected override IEnumerable<string> GetProductSpecificKeys()
        {
            return new[] { CommandLineConstants.FlagScanEml };
        }

        protected override void ValidateProductSpecificKeys(CommandLineParameters parameters)
        {
            // The rest of the class tests these flags one at a time, so a combination would mix
            // modes: av with wmuf, for example, would send a MIME-wrapped URL to the antimalware
            // component.
            parameters.CheckThatContainsOnlyOneFromMutuallyExclusiveKeys(
                CommandLineConstants.FlagScanAv,
                CommandLineConstants.FlagScanAp,
                CommandLineConstants.FlagScanWmuf,
                CommandLineConstants.FlagScanEml);
        }

        protected override IReportBuilder CreateReportBuilder(CommandLineParameters parameters, IReportWriter reportWriter)
        {
            // Only the eml mode gets the antispam builder, which is given the maximum time taken
            // from the parameters.
            return parameters.Keys.ContainsKey(CommandLineConstants.FlagScanEml)
                ? new AntispamReportBuilder(reportWriter, GetMaxTime(parameters))
                : base.CreateReportBuilder(parameters, reportWriter);
        }

        protected override ScanOperationResult Scan(ScanOperationParameters parameters)
        {
            // Throws InvalidCastException if the builder made by CreateReportBuilder is not a
            // ReportBuilderBase.
            var reportBuilder = (ReportBuilderBase)parameters.ReportBuilder;
            string[] objects = parameters.ItemsToScan.ToArray();
            // The shuffle works on a copy, so ItemsToScan is not reordered, but report items come
            // out in a different order from run to run.
            Random.Shared.Shuffle(objects);

            int detected = 0;
            bool hasErrors = false;
            foreach (string scanObject in objects)
            {
                // Checked before each object, so items already written stay in the report and no
                // overall result is computed.
                if (parameters.AbortionRequestIndicator.IsBreakRequested)
                {
                    return ScanOperationResult.Cancelled;
                }

                ReportItem item = ScanObject(scanObject, parameters.CommandLineParameters.Keys);
                reportBuilder.WriteReportItemInformation(item);
                detected += reportBuilder.IsDetected(item) ? 1 : 0;
                hasErrors |= item.ScanResult.IsErroneous();
            }

            // Errors win over detections: with 3 objects, 1 detected and 1 FatalError, the result
            // is ProcessingErrors.
            if (hasErrors)
            {
                return ScanOperationResult.ProcessingErrors;
            }
            if (detected == 0)
            {
                return ScanOperationResult.Ok;
            }
            // With 4 objects, 4 detections give AllDetection and 2 give PartialDetection. An empty
            // list leaves detected at 0 and gives Ok.
            return detected == objects.Length ? ScanOperationResult.AllDetection : ScanOperationResult.PartialDetection;
        }

        /// <summary>
        /// Takes the first signature that matches and gives an OK item when none matches. The
        /// elapsed time also covers reading the input.
        /// </summary>
        private ReportItem ScanObject(string scanObject, IDictionary<string, string> keys)
        {
            DateTime scanDate = DateTime.Now;
            Stopwatch stopwatch = Stopwatch.StartNew();
            try
            {
                string componentId = keys.ContainsKey(CommandLineConstants.FlagScanAv) || keys.ContainsKey(CommandLineConstants.FlagScanEml)
                    ? GalletiaProduct.AntimalwareComponentId
                    : GalletiaProduct.AntiphishingComponentId;
                // In eml mode a matching signature whose result is not SpamDetected is skipped, so
                // a file with only such matches is reported OK.
                Signature signature = _scanEngine.Find(componentId, ReadScanText(scanObject, keys))
                    .FirstOrDefault(found => !keys.ContainsKey(CommandLineConstants.FlagScanEml) || found.Result == MelnotecResult.SpamDetected);
                return signature == null
                    ? new ReportItem(scanDate, stopwatch.Elapsed, MelnotecResult.OK, scanObject: scanObject)
                    : new ReportItem(scanDate, stopwatch.Elapsed, signature.Result, signature.VerdictName, componentId, scanObject);
            }
            catch (Exception exception) when (!(exception is CommunicationException))
            {
                // A CommunicationException, such as EndpointNotFoundException while the engine's
                // service is down, is not caught here and leaves Scan, ending the whole run. Any
                // other failure, such as an unreadable file, becomes a FatalError item and so
                // leads to ProcessingErrors.
                Console.WriteLine($"Processing of {scanObject} failed: {exception.Message}");
                return new ReportItem(scanDate, stopwatch.Elapsed, MelnotecResult.FatalError, scanObject: scanObject);
            }
        }

        private string ReadScanText(string scanObject, IDictionary<string, string> keys)
        {
            // In wmuf mode the object is a URL, not a path, and no file is read.
            if (keys.ContainsKey(CommandLineConstants.FlagScanWmuf))
            {
                return MelnotecUtils.WrapUrlInMime(scanObject);
            }
            if (!keys.ContainsKey(CommandLineConstants.FlagScanAp))
            {
                return File.ReadAllText(scanObject);
            }

            var mail = new AntiphishingScanningItem(scanObject);
            // Select is lazy: each attachment is opened and read only while string.Join enumerates
            // it, and disposing the reader closes that stream.
            IEnumerable<string> attachments = mail.GetAttachmentStreams(_objectStore)
                .Select(attachment =>
                {
                    using (var reader = new StreamReader(attachment.Stream.OpenRead()))
                    {
                        return reader.ReadToEnd();
                    }
                });
            // Subject "S", body "B" and one attachment "A" give "S\nB\nA". A null subject or body
            // adds an empty part.
            return string.Join("\n", new[] { mail.Subject, mail.Body }.Concat(attachments));
        }
    }
}
