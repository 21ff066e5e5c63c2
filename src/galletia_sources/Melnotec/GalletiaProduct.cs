/*
 * Holds the product's fixed names: the service and process name, the two component ids, and the
 * location of the bases.
 */
using System.IO;
using Enterprise.Common.Helpers;

namespace Enterprise.Melnotec
{
    public static class GalletiaProduct
    {
        public const string ServiceName = "galletia";

        public const string AntimalwareComponentId = "av";

        public const string AntiphishingComponentId = "ap";

        public static readonly string[] ComponentIds = { AntimalwareComponentId, AntiphishingComponentId };

        public static string BasesFolder
        {
            // Recomputed on every read as the "bases" subfolder next to the executing assembly.
            get { return Path.Combine(PathHelper.GetExecutingAssemblyDirectoryName(), "bases"); }
        }
    }
}
