// Stand-in for PathHelper of the maker's Enterprise.Common library.
using System.IO;

namespace Enterprise.Common.Helpers
{
    public static class PathHelper
    {
        public static string GetExecutingAssemblyDirectoryName()
        {
            return Path.GetDirectoryName(typeof(PathHelper).Assembly.Location);
        }

        public static void EnsureDirectoryExists(string path)
        {
            Directory.CreateDirectory(path);
        }
    }
}
