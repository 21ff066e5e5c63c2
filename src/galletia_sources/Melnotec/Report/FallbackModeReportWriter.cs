/*
 * Report writer that always writes each line to the console and, when it can, also appends the
 * line to a file.
 */
using Console = System.Console;

using Enterprise.Common;

namespace Enterprise.Melnotec.Report
{
    public class FallbackModeReportWriter : IReportWriter, System.IDisposable
    {
        private readonly ReportWriter _reportWriter;

        public FallbackModeReportWriter(string fileName)
        {
            if (fileName.IsNullOrWhiteSpace())
            {
                // A blank name leaves _reportWriter null, so output goes only to the console.
                return;
            }

            // Any exception while opening the file is swallowed, which also leaves the writer null
            // and falls back to console-only output.
            try
            {
                _reportWriter = new ReportWriter(fileName);
            }
            catch
            {
            }
        }

        public void WriteLine(string message)
        {
            _reportWriter?.WriteLine(message);
            Console.WriteLine(message);
        }

        public void Dispose()
        {
            _reportWriter?.Dispose();
        }
    }
}
