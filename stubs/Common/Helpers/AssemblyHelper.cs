// Stand-in for AssemblyHelper of the maker's Enterprise.Common library: the running program's product name and version.
using System.Reflection;

namespace Enterprise.Common.Helpers
{
    public static class AssemblyHelper
    {
        public static string GetProductName()
        {
            return Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyProductAttribute>()?.Product;
        }

        public static string GetProductVersion()
        {
            return Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version;
        }
    }
}
