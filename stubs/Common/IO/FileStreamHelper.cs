// Stand-in for FileStreamHelper of the maker's Enterprise.Common library.
using System.IO;

namespace Enterprise.Common.IO
{
    public static class FileStreamHelper
    {
        public static FileStream OpenFileStreamForReadWithOverallShare(string path)
        {
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
        }
    }
}
