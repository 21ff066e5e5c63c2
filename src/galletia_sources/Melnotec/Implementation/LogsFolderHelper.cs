/*
 * Lists, copies and deletes files in the logs folder next to the executing assembly, using *.dmp
 * for dumps and *.* for all traces. Every operation enumerates only the top level of that folder
 * through GetFilesByFilter. Deletion is driven by a per-file delegate that decides whether a file
 * counts as deleted or skipped, and DeletionResult carries those two counts back to callers.
 */
using System;
using System.IO;
using System.Linq;
using Enterprise.Common;
using Enterprise.Common.Helpers;
using Enterprise.Common.IO;

namespace Enterprise.Melnotec.Implementation
{
    internal static class LogsFolderHelper
    {
        private const string AllFilesFilter = "*.*";
        private const string DumpsFilter = "*.dmp";

        public static bool HasDumps()
        {
            return GetFilesByFilter(DumpsFilter).Any();
        }

        /// <summary>
        /// Blocked files are skipped and counted rather than stopping the run, so DeletedCount plus
        /// SkippedCount equals the number of files listed.
        /// </summary>
        public static DeletionResult DeleteTraces()
        {
            return DeleteFileByFilter(AllFilesFilter, DeleteFileOrIgnoreIfBlocked);
        }

        /// <summary>
        /// Uses the plain delete, which counts every file it returns from as deleted; the result is
        /// discarded.
        /// </summary>
        public static void DeleteDumps()
        {
            DeleteFileByFilter(DumpsFilter, DeleteFile);
        }

        public static string[] GetDumpsFiles()
        {
            return GetFilesByFilter(DumpsFilter);
        }

        public static string[] GetTracesFiles()
        {
            return GetFilesByFilter(AllFilesFilter);
        }

        public static void CopyFilesTo(string[] filesToCopy, string destinationFolderPath)
        {
            // The destination is created even when the list is empty, and existing files of the
            // same name are overwritten.
            CreateFolderIfDoesNotExist(destinationFolderPath);
            foreach (var sourceFilePath in filesToCopy)
            {
                CopyFileToFolder(sourceFilePath, destinationFolderPath);
            }
        }

        public static string GetLogsFolder()
        {
            return Path.Combine(PathHelper.GetExecutingAssemblyDirectoryName(), "logs");
        }

        private static void CreateFolderIfDoesNotExist(string destinationFolderPath)
        {
            if (!Directory.Exists(destinationFolderPath))
            {
                Directory.CreateDirectory(destinationFolderPath);
            }
        }

        private static void CopyFileToFolder(string sourceFilePath, string destinationFolderPath)
        {
            var fileName = Path.GetFileName(sourceFilePath);
            var destFilePath = Path.Combine(destinationFolderPath, fileName);

            try
            {
                // A source that vanished after listing is passed over without error, and the
                // message below is still written.
                File.Copy(sourceFilePath, destFilePath, true);
            }
            catch (FileNotFoundException) // File may be deleted
            {
            }
            Console.WriteLine("File {0} has been copied to {1}.", sourceFilePath, destinationFolderPath);
        }

        private static string[] GetFilesByFilter(string filter)
        {
            // Directory.GetFiles throws DirectoryNotFoundException when the logs folder is
            // missing, so every listing method fails rather than returning an empty array.
            return Directory.GetFiles(GetLogsFolder(), filter);
        }

        private static DeletionResult DeleteFileByFilter(string filter, Func<string, bool> deleteFile)
        {
            int deletedFilesCount = 0, skippedFilesCount = 0;
            foreach (var filePath in GetFilesByFilter(filter))
            {
                if (deleteFile(filePath))
                {
                    deletedFilesCount++;
                }
                else
                {
                    skippedFilesCount++;
                }
            }
            return new DeletionResult(deletedFilesCount, skippedFilesCount);
        }

        private static bool DeleteFile(string filePath)
        {
            SyncFileOperations.DeleteFile(filePath);
            Console.WriteLine("File {0} has been deleted.", filePath);
            // Always true; any exception thrown by the delete propagates to the caller instead of
            // counting as skipped.
            return true;
        }

        private static bool DeleteFileOrIgnoreIfBlocked(string filePath)
        {
            // Only errors that SafeHandleFileBlockedError treats as a locked file become a skip,
            // and the handler then reports false.
            return ExceptionHandling.SafeHandleFileBlockedError(() =>
            {
                DeleteFile(filePath);
                return true;
            },
            exception =>
            {
                Console.WriteLine("File {0} is used by another process.", filePath);
                return false;
            });
        }
    }

    /// <summary>
    /// Counts of files deleted and skipped by one filtered deletion pass.
    /// </summary>
    internal sealed class DeletionResult
    {
        public DeletionResult(int deletedCount, int skippedCount)
        {
            DeletedCount = deletedCount;
            SkippedCount = skippedCount;
        }

        public int DeletedCount { get; private set; }

        public int SkippedCount { get; private set; }
    }
}
