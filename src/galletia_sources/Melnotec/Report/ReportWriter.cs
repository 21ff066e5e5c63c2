/*
 * Appends lines to a UTF-8 text file, creating the file's directory first if needed. Every write
 * is flushed, and the writer is wrapped so concurrent callers do not interleave within a line.
 */
using System;
using System.IO;
using System.Text;

using Enterprise.Common.Aop;

namespace Enterprise.Melnotec.Report
{
    public sealed class ReportWriter : IReportWriter, IDisposable
    {
        private readonly TextWriter _textWriter;

        public ReportWriter([NotEmpty] string fileName)
        {
            string directoryName = Path.GetDirectoryName(fileName);
            // GetDirectoryName returns null for inputs with no directory part to take, such as a
            // root path; that case is rejected here.
            if (directoryName == null)
            {
                throw new ArgumentException();
            }

            // An empty directory name, as for a bare "report.txt", means the current directory,
            // which needs no creation.
            if (directoryName.Length != 0 && !Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }

            // The true argument opens the file in append mode, so earlier report content is kept.
            StreamWriter streamWriter = new StreamWriter(fileName, true, Encoding.UTF8);
            streamWriter.AutoFlush = true;

            // Disposing this synchronized wrapper in Dispose also closes the underlying
            // StreamWriter.
            _textWriter = TextWriter.Synchronized(streamWriter);
        }

        public void WriteLine(string format)
        {
            _textWriter.WriteLine(format);
        }

        public void Dispose()
        {
            _textWriter.Dispose();
        }
    }
}
