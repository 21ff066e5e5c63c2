/*
 * Turns an item's attachment paths into attachment streams by storing each existing file in an
 * object store, tagging it with its file name and a content type chosen from the extension.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Enterprise.Common.Mailing;
using Enterprise.ObjectStore;

namespace Enterprise.Melnotec.Implementation.Antiphishing
{
    public static class MailAttachmentsExtractingExtension
    {
        public static IEnumerable<AttachmentStream<IStoreObject>> GetAttachmentStreams(
            this AntiphishingScanningItem scanningItem,
            IObjectStore objectStore)
        {
            // The query is lazy: files are stored only when enumerated, and again on each
            // enumeration, while paths that do not exist, such as a bare folder, are skipped.
            return from attachment in scanningItem.Attachments
                   where File.Exists(attachment)
                   select new AttachmentStream<IStoreObject>(Path.GetFileName(attachment),
                       GetContentType(attachment), objectStore.StoreFile(attachment));
        }

        private static string GetContentType(string filePath)
        {
            var extension = Path.GetExtension(filePath) ?? string.Empty;
            switch (extension.ToLowerInvariant())
            {
                case ".txt":
                    return "text/plain";
                case ".jpg":
                    return "image/jpeg";
                default:
                    return "application/octet-stream";
            }
        }
    }
}
