/*
 * Runs real scans against the started galletia service and checks their exit codes and report
 * lines for /av, /eml, /ap and /wmuf. It also covers the refusal rules, cancelling by Ctrl+C or by
 * a break, the timeout, and a second melnotec process running beside the first. xUnit builds a new
 * instance for every test, so each test gets its own temp folder, with the service started in the
 * constructor and stopped in Dispose. Slow scans use FIFOs from Product, which block a scan until
 * they are released.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Enterprise.Melnotec;
using Enterprise.Melnotec.Commands;
using Enterprise.Melnotec.Implementation;
using Enterprise.Melnotec.Implementation.Antiphishing;
using Enterprise.ObjectStore;
using Xunit;

namespace Melnotec.Tests
{
    public sealed class ScanTests : IDisposable
    {
        private readonly string _folder = Product.NewFolder();

        public ScanTests()
        {
            Product.StartService();
        }

        public void Dispose()
        {
            Product.StopService();
        }

        /// <summary>
        /// Records the arguments of each Break call as "restart,timeoutAsFailure;", so one string
        /// shows all calls in order.
        /// </summary>
        private sealed class BreakRecorder : IBreakSignalHandler
        {
            public string Breaks { get; private set; } = "";

            public void Break(bool doRestartService, bool doTreatCommandTimeoutAsFailure)
            {
                Breaks += $"{doRestartService},{doTreatCommandTimeoutAsFailure};";
            }

            /// <summary>
            /// Nothing to wait for in the tests, so it returns at once.
            /// </summary>
            public void WaitForCriticalOperationsToComplete()
            {
            }
        }

        /// <summary>
        /// Writes the attachment as &lt;name&gt;.txt and a mail &lt;name&gt;.eml naming it, with
        /// the properties in the order AntiphishingScanningItem reads them. The attachment name is
        /// relative, so it resolves next to the mail.
        /// </summary>
        private string Mail(string name, string body, string attachment)
        {
            Product.WriteFile(_folder, name + ".txt", attachment);
            return Product.WriteFile(_folder, name + ".eml", $"Subject: news\nSessionClientAddress: 127.0.0.1\nAttachments: {name}.txt\nBody: {body}\n");
        }

        private static string[] Line(string report, string scanObject)
        {
            // Finds the single report line whose object field is the given path, matched with a
            // tab on both sides, and splits it into fields. Field [2] is the result text and [3]
            // the verdict.
            return report.Split('\n').Single(line => line.Contains("\t" + scanObject + "\t")).Split('\t');
        }

        [Fact]
        public void Av_scan_of_a_folder_reports_each_detection_and_the_statistics()
        {
            string eicar = Product.WriteFile(_folder, "eicar.com", Product.Eicar);
            string gtube = Product.WriteFile(_folder, "gtube.eml", "Subject: hi\n\n" + Product.Gtube);
            Product.WriteFile(_folder, "clean.txt", "nothing here");
            // The report subfolder does not exist yet; reading the file afterwards shows that the
            // scan creates it.
            string report = Path.Combine(_folder, "report", "r.txt");

            var run = Product.Run("scan", "/av", _folder, "/ra", report);

            string written = File.ReadAllText(report);
            // Two detections in one folder scan give 3, while the single detections in the tests
            // below give 2.
            Assert.Equal(3, run.Code);
            // The text of the report file, without a leading byte-order mark, also appears in the
            // console output.
            Assert.Contains(written.TrimStart('\uFEFF'), run.Output);
            Assert.Equal(new[] { "detected", "EICAR-Test-File" }, Line(written, eicar).Skip(2).Take(2));
            // The /av scan of a folder reports the GTUBE mail as well.
            Assert.Equal(new[] { "detected", "GTUBE" }, Line(written, gtube).Skip(2).Take(2));
            // The three objects are the three files written above; the report written into the
            // subfolder is not among them.
            Assert.Contains("; Processed_objects: 3", written);
            Assert.Contains("; Total_detected: 2", written);

            string current = Directory.GetCurrentDirectory();
            // Relative paths for both the item and /ra are resolved against the current directory.
            // It is moved to the temp folder for this one run and set back afterwards.
            Directory.SetCurrentDirectory(_folder);
            var relative = Product.Run("scan", "/av", "report", "/ra", "report/again.txt");
            Directory.SetCurrentDirectory(current);
            Assert.Contains("; Processed_objects: 1", relative.Output);
        }

        [Fact]
        public void Eml_scan_finds_spam_only()
        {
            // The GTUBE file has no mail headers here and is still detected.
            string gtube = Product.WriteFile(_folder, "gtube.eml", Product.Gtube);
            string eicar = Product.WriteFile(_folder, "eicar.eml", Product.Eicar);

            var run = Product.Run("scan", "/eml", gtube);

            Assert.Equal(2, run.Code);
            Assert.Equal(new[] { "detected", "GTUBE" }, Line(run.Output, gtube).Skip(2).Take(2));
            // The /eml scan does not flag the EICAR string and returns 0.
            Assert.Equal(0, Product.Code("scan", "/eml", eicar));
        }

        [Fact]
        public void Ap_scan_finds_phishing_in_attachments_and_leaves_web_threats_undefined()
        {
            // The phishing URL sits only in the attachment, and the web-threat URL only in the
            // body.
            string phishing = Mail("phishing", "hello", "go to " + Product.PhishingUrl);
            string webThreat = Mail("threat", "see " + Product.WebThreatUrl, "nothing");

            Assert.Equal(2, Product.Code("scan", "/ap", phishing));
            // The stream of the .txt attachment gets the content type text/plain.
            Assert.Equal("text/plain", new AntiphishingScanningItem(phishing).GetAttachmentStreams(new MemoryObjectStore()).Single().ContentType);
            var run = Product.Run("scan", "/ap", webThreat);
            Assert.Equal(0, run.Code);
            // The /ap scan leaves the web threat "undefined", and the code stays 0.
            Assert.Equal("undefined", Line(run.Output, webThreat)[2]);
        }

        [Fact]
        public void Wmuf_scan_finds_web_threat_urls_and_leaves_phishing_undefined()
        {
            // A list file with one URL per line, one of each kind, for the /lst run below.
            string list = Product.WriteFile(_folder, "urls.txt", Product.WebThreatUrl + "\n" + Product.PhishingUrl + "\n");

            // /wmuf takes URLs directly as items.
            Assert.Equal(2, Product.Code("scan", "/wmuf", Product.WebThreatUrl));
            var run = Product.Run("scan", "/wmuf", Product.PhishingUrl);
            Assert.Equal(0, run.Code);
            Assert.Equal("undefined", Line(run.Output, Product.PhishingUrl)[2]);
            // With /lst the items come from the file; one web threat and one undefined phishing
            // URL give 3.
            Assert.Equal(3, Product.Code("scan", "/wmuf", "/lst", list));
        }

        [Fact]
        public void Scan_result_rules_for_errors_paths_syntax_and_the_service()
        {
            string clean = Product.WriteFile(_folder, "clean.txt", "nothing");
            string broken = Product.WriteFile(_folder, "broken.eml", "Subject: no more properties\n");
            string phishing = Mail("phishing", "hello", Product.PhishingUrl);

            // The wildcard matches only the clean file in the folder, which gives 0.
            Assert.Equal(0, Product.Code("scan", "/av", Path.Combine(_folder, "*.txt")));
            var errors = Product.Run("scan", "/ap", broken, phishing);
            // The broken mail gives a processing error, and the code is 5 although the other mail
            // is phishing, which alone would give 2.
            Assert.Equal(5, errors.Code);
            Assert.Equal("processing error", Line(errors.Output, broken)[2]);
            // A path that does not exist gives -10.
            Assert.Equal(-10, Product.Code("scan", "/av", Path.Combine(_folder, "missing.txt")));
            // Bad command lines give -2: no items, no technology key, or /maxtime together with
            // /eml.
            Assert.Equal(-2, Product.Code("scan", "/av"));
            Assert.Equal(-2, Product.Code("scan", clean));
            Assert.Equal(-2, Product.Code("scan", "/eml", clean, "/maxtime", "1"));
            Product.StopService();
            // A stopped service gives -9.
            Assert.Equal(-9, Product.Code("scan", "/av", clean));
        }

        [Fact]
        public void Ctrl_c_during_a_scan_cancels_it()
        {
            // Two FIFOs, so the scan is still blocked on its items when the signal arrives.
            string first = Product.MakeFifo(_folder, "first");
            string second = Product.MakeFifo(_folder, "second");
            using (Process melnotec = Product.StartMelnotec("scan", "/av", first, second))
            {
                // This line is printed before scanning starts, so the SIGINT below lands during
                // the scan.
                Product.WaitForLine(melnotec, "Items will be shuffled before scanning.");
                // kill -INT sends the same signal as Ctrl+C in a terminal.
                Process.Start("kill", "-INT " + melnotec.Id).WaitForExit();
                // Gives the process one second to handle the signal before the FIFOs are released.
                Thread.Sleep(TimeSpan.FromSeconds(1));
                // Releasing lets the blocked reads return so the process can finish. It then ends
                // with 240 and prints that code.
                Product.ReleaseUntilExit(melnotec, first, second);

                Assert.Equal(240, melnotec.ExitCode);
                Assert.Contains("Result code: 240", melnotec.StandardOutput.ReadToEnd());
            }
        }

        [Fact]
        public void Break_asks_the_handler_without_restart_and_stops_the_scan()
        {
            var handler = new BreakRecorder();
            // The command is built with null arguments, and both Break and the Execute below run
            // with them.
            var command = new ScanCommand(null, null, null);
            var parameters = new CommandLineParameters(new[] { "scan", "/av", Product.WriteFile(_folder, "clean.txt", "") }, new ShellInfoProvider().Flags);

            command.Break(handler, parameters);

            Assert.True(command.IsBreakRequested);
            // One Break call, with no service restart and without treating a command timeout as a
            // failure.
            Assert.Equal("False,False;", handler.Breaks);
            // Once broken, the command returns 240 from Execute, the same code the Ctrl+C test
            // expects.
            Assert.Equal(240, command.Execute(parameters).Result);
        }

        [Fact]
        public void Timeout_ends_a_scan_that_outlasts_it()
        {
            string fifo = Product.MakeFifo(_folder, "slow");

            // The scan waits on the FIFO longer than the one second given by /timeout, so melnotec
            // ends with -14.
            Assert.Equal(-14, Product.Code("scan", "/av", fifo, "/timeout", "1"));
            // Writes to the FIFO so that no read of it stays waiting after the run.
            Product.Release(fifo);
        }

        [Fact]
        public void Second_melnotec_waits_for_the_first_unless_parallel()
        {
            // The first process blocks on this FIFO and so keeps running during the checks below.
            string fifo = Product.MakeFifo(_folder, "slow");
            string eicar = Product.WriteFile(_folder, "eicar.com", Product.Eicar);
            using (Process first = Product.StartMelnotec("scan", "/av", fifo))
            {
                Product.WaitForLine(first, "Items will be shuffled before scanning.");

                // While the first process runs, a second melnotec doing compid gets 238 instead of
                // running.
                Assert.Equal(238, Product.Code("compid"));
                // With /parallel this scan runs beside the first one and finds EICAR.
                Assert.Equal(2, Product.Code("scan", "/av", eicar, "/parallel"));
                Product.ReleaseUntilExit(first, fifo);
                // The FIFO held only the byte "x", so the first scan finds nothing and ends with
                // 0.
                Assert.Equal(0, first.ExitCode);
            }
        }
    }
}
