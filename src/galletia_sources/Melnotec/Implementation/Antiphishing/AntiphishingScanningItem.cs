/*
 * Reads a mail item stored as a text file with a fixed line order: Subject, SessionClientAddress,
 * Attachments and Body, each prefixed by its name and a colon. Every line after the Body line is
 * treated as more body text, and attachment names are resolved against the item file's own folder.
 */
using System.IO;
using Enterprise.Common;
using Enterprise.Common.IO;
using System.Linq;
using System.Globalization;

namespace Enterprise.Melnotec.Implementation.Antiphishing
{
    public sealed class AntiphishingScanningItem
    {
        /// <summary>
        /// Counts lines read so far, only to name the failing line in errors.
        /// </summary>
        int _lineNumber;
        readonly string _itemPath;

        public AntiphishingScanningItem(string itemPath)
        {
            _itemPath = itemPath;

            using (var fileStream = FileStreamHelper.OpenFileStreamForReadWithOverallShare(itemPath))
            using (var streamReader = new StreamReader(fileStream))
            {
                Subject = ReadProperty(streamReader, "Subject");
                SessionClientAddress = ReadProperty(streamReader, "SessionClientAddress");
                Attachments = ParseAttachments(ReadProperty(streamReader, "Attachments"));
                var firstBodyLine = ReadProperty(streamReader, "Body");
                var restOfBody = streamReader.ReadToEnd();
                // Lines after Body are appended after a "\n"; ReadToEnd keeps their own line
                // breaks unchanged.
                Body = restOfBody.Length == 0 ? firstBodyLine : firstBodyLine + "\n" + restOfBody;
            }
        }

        public string Subject { get; }

        public string SessionClientAddress { get; }

        public string Body { get; }

        public string[] Attachments { get; }

        string ReadProperty(TextReader streamReader, string propertyName)
        {
            _lineNumber ++;
            var line = streamReader.ReadLine();
            var prefix = propertyName + ":";
            // The prefix match ignores case, so "subject:" is accepted; a missing or misordered
            // line fails with the property, line number and file named.
            Guard.CheckTrue(line != null && line.StartsWith(prefix, true, CultureInfo.InvariantCulture), "property " + propertyName + " not found at line " + _lineNumber + " in file " + _itemPath);
            return line.Substring(prefix.Length).Trim();
        }

        string[] ParseAttachments(string attachmentsLine)
        {
            var itemFullDirectoryPath = Path.GetDirectoryName(Path.GetFullPath(_itemPath));
            Guard.CheckNotNull(itemFullDirectoryPath, "itemFullDirectoryPath");
            // Relative names resolve under the item's folder; an empty Attachments line splits
            // into one empty name that becomes the folder path itself.
            return attachmentsLine.Split(';').Select(attachment => Path.Combine(itemFullDirectoryPath, attachment)).ToArray();
        }
    }
}
