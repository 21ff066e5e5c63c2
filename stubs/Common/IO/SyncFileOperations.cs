// Stand-in for SyncFileOperations of the maker's Enterprise.Common library.
using System.IO;

namespace Enterprise.Common.IO
{
    public static class SyncFileOperations
    {
        public static void DeleteFile(string path)
        {
            File.Delete(path);
        }
    }
}
