/*
 * Helpers that drive the built melnotec for the tests, either in-process through Program.Main with
 * the console captured, or as a separate dotnet process. They also control the galletia service,
 * temp folders and the FIFOs that scans block on. Run swaps the process-wide Console.Out, and all
 * tests share one product folder, service and logs folder, so the assembly attribute below turns
 * off parallel test runs. The FIFO helpers work as a set: MakeFifo creates the pipe, WaitForLine
 * tells when a process has got to scanning, and Release or ReleaseUntilExit unblock it. mkfifo and
 * kill are used, so a Unix system is needed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Enterprise.Common;
using Enterprise.Melnotec;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Melnotec.Tests
{
    // Runs melnotec in the product folder (the folder of melnotec.dll) that all tests share.
    internal static class Product
    {
        /// <summary>
        /// The standard EICAR anti-virus test file and GTUBE anti-spam test message, which scanners
        /// flag without any real threat. ScanTests expects the verdicts "EICAR-Test-File" and
        /// "GTUBE" for them.
        /// </summary>
        public const string Eicar = @"X5O!P%@AP[4\PZX54(P^)7CC)7}$EICAR-STANDARD-ANTIVIRUS-TEST-FILE!$H+H*";
        public const string Gtube = "XJS*C4JDBQADN1.NSBN3*2IDNEN*GTUBE-STANDARD-ANTI-UBE-TEST-EMAIL*C.34X";
        /// <summary>
        /// URLs the scans are expected to flag: the first by /ap, the second by /wmuf, each left
        /// "undefined" by the other.
        /// </summary>
        public const string PhishingUrl = "http://phishing.example.com/login";
        public const string WebThreatUrl = "http://malware.example.net/payload";

        /// <summary>
        /// Taken from the assembly that holds Program, so in-process runs and StartMelnotec use the
        /// same build.
        /// </summary>
        public static readonly string Folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
        /// <summary>
        /// The service writes galletia.log and its galletia_*.dmp dumps here, as the service and
        /// dump tests check.
        /// </summary>
        public static readonly string Logs = Path.Combine(Folder, "logs");

        /// <summary>
        /// Returns the exit code together with everything Main wrote to Console.Out. The finally
        /// restores the previous writer even when Main throws, so later output goes to the real
        /// console again. Text written to Console.Error is not captured.
        /// </summary>
        public static (int Code, string Output) Run(params string[] args)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                return (Program.Main(args), output.ToString());
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        public static int Code(params string[] args)
        {
            return Run(args).Code;
        }

        /// <summary>
        /// Starting counts as done only once galletia.log shows up in Logs, polled for up to 10
        /// seconds. A log left from an earlier start ends the wait at once.
        /// </summary>
        public static void StartService()
        {
            Assert.True(new ServiceManager(GalletiaProduct.ServiceName).TryStartService());
            Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(Logs, "galletia.log")), TimeSpan.FromSeconds(10)));
        }

        public static void StopService()
        {
            Assert.True(new ServiceManager(GalletiaProduct.ServiceName).TryStopService());
        }

        public static string NewFolder()
        {
            // Each call makes a new folder with a random name under the temp path.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        public static string WriteFile(string folder, string name, string content)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, content);
            return path;
        }

        public static Process StartMelnotec(params string[] args)
        {
            // Standard output is redirected so that WaitForLine can read it. ArgumentList passes
            // each argument as it is, with no quoting to get right.
            var startInfo = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            startInfo.ArgumentList.Add(Path.Combine(Folder, "melnotec.dll"));
            args.ToList().ForEach(startInfo.ArgumentList.Add);
            return Process.Start(startInfo);
        }

        // A scan of a FIFO waits until Release writes to it.
        public static string MakeFifo(string folder, string name)
        {
            string path = Path.Combine(folder, name);
            // Waits for mkfifo, so the pipe exists once this returns.
            Process.Start("mkfifo", path).WaitForExit();
            return path;
        }

        public static void Release(string fifo)
        {
            // Opened for both reading and writing, so the open itself does not wait for a reader
            // to appear.
            using (var stream = new FileStream(fifo, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                stream.WriteByte((byte)'x');
            }
        }

        // The reader may open the FIFO only after a release, so release until the process ends.
        public static void ReleaseUntilExit(Process process, params string[] fifos)
        {
            // Polls every 200 ms and returns only after the process has exited, so ExitCode and
            // the rest of its output can be read next.
            while (!process.WaitForExit(200))
            {
                fifos.ToList().ForEach(Release);
            }
        }

        public static void WaitForLine(Process process, string line)
        {
            // Discards lines until one equals the given text exactly. At end of output ReadLine
            // gives null and the loop also ends, so this returns without the line if the process
            // never prints it.
            while (process.StandardOutput.ReadLine() is string read && read != line)
            {
            }
        }
    }
}
