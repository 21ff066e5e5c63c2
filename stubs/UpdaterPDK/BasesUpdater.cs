// Stand-in for the product's updater: updates one bases component (<bases folder>/<component>.txt) from
// <source folder>/<component>.txt, refusing lines that aren't bases lines, and keeps a report line per component.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.ScanEngine;

namespace Enterprise.UpdaterPDK
{
    public sealed class BasesUpdater
    {
        private readonly string _basesFolder;
        private readonly List<string> _reports = new List<string>();

        public BasesUpdater(string basesFolder)
        {
            _basesFolder = basesFolder;
        }

        public IReadOnlyList<string> Reports
        {
            get { return _reports; }
        }

        public UpdateResultCode Update(string componentId, string sourceFolder)
        {
            string fileName = componentId + ".txt";
            UpdateResultCode result = UpdateFile(Path.Combine(sourceFolder, fileName), Path.Combine(_basesFolder, fileName));
            _reports.Add($"; Component {componentId}: {result}, source {sourceFolder}");
            return result;
        }

        private static UpdateResultCode UpdateFile(string sourcePath, string targetPath)
        {
            string[] lines;
            if (!Directory.Exists(Path.GetDirectoryName(sourcePath)))
            {
                return UpdateResultCode.UpdateSourceUnavailable;
            }

            try
            {
                lines = File.ReadAllLines(sourcePath);
            }
            catch (FileNotFoundException)
            {
                return UpdateResultCode.NoUpdatesWhereFound;
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                return UpdateResultCode.UpdateSourceUnavailable;
            }

            if (lines.Any(line => Signature.Parse(line) == null))
            {
                return UpdateResultCode.InvalidFormatUpdate;
            }

            if (File.Exists(targetPath) && File.ReadAllLines(targetPath).SequenceEqual(lines))
            {
                return UpdateResultCode.NoUpdatesWhereFound;
            }

            File.WriteAllLines(targetPath, lines);
            return UpdateResultCode.OK;
        }
    }
}
