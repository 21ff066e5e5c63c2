/*
 * Runs the product's update and license commands through Product.Code and asserts the codes they
 * return. Both update tests change the shipped antimalware bases, so each reads the file first and
 * writes it back in a finally block, keeping later tests on the original bases.
 */
using System.IO;
using Xunit;

namespace Melnotec.Tests
{
    public class UpdateLicenseTests
    {
        /// <summary>
        /// Read before and rewritten after each update test, because an update replaces this file.
        /// </summary>
        private static readonly string Antimalware = Path.Combine(Product.Folder, "bases", "av.txt");

        private static string Source(string antimalwareBases)
        {
            string source = Product.NewFolder();
            Product.WriteFile(source, "av.txt", antimalwareBases);
            return source;
        }

        [Fact]
        public void Update_brings_a_signature_that_the_next_scan_finds()
        {
            string shipped = File.ReadAllText(Antimalware);
            // Appends one tab-separated entry, so the sample's text matches the bases only after
            // this source is installed.
            string source = Source(shipped + "VirusDetected\tNew-Test-File\tNEW-TEST-SIGNATURE\n");
            string sample = Product.WriteFile(source, "sample.bin", "a NEW-TEST-SIGNATURE inside");
            string report = Path.Combine(source, "update.txt");
            Product.StartService();
            try
            {
                // Scanning gives 0 before the update and 2 after it.
                Assert.Equal(0, Product.Code("scan", "/av", sample));
                Assert.Equal(0, Product.Code("update", source));
                Assert.Equal(2, Product.Code("scan", "/av", sample));
                // A second update from the same source gives 1, and the report names both
                // components, av and ap, as NoUpdatesWhereFound.
                Assert.Equal(1, Product.Code("update", source, "/ra", report));
                Assert.Contains("; Component av: NoUpdatesWhereFound", File.ReadAllText(report));
                Assert.Contains("; Component ap: NoUpdatesWhereFound", File.ReadAllText(report));
            }
            finally
            {
                File.WriteAllText(Antimalware, shipped);
                Product.StopService();
            }
        }

        [Fact]
        public void Update_combines_the_results_of_both_components()
        {
            string shipped = File.ReadAllText(Antimalware);
            string oneFailed = Source("VirusDetected\tOther\tOTHER-SIGNATURE\n");
            // A directory named ap.txt stands where a file is expected; this source makes update
            // return -5.
            Directory.CreateDirectory(Path.Combine(oneFailed, "ap.txt"));
            try
            {
                // A malformed bases line gives -6, and the next assertion shows the shipped bases
                // were left as they were.
                Assert.Equal(-6, Product.Code("update", Source(shipped + "not a bases line\n")));
                Assert.Equal(shipped, File.ReadAllText(Antimalware));
                Assert.Equal(-5, Product.Code("update", oneFailed));
                Assert.Equal(-5, Product.Code("update", Path.Combine(oneFailed, "missing")));
                Assert.Equal(-5, Product.Code("update"));
                // An empty source folder gives 1, as when nothing changed.
                Assert.Equal(1, Product.Code("update", Product.NewFolder()));
            }
            finally
            {
                File.WriteAllText(Antimalware, shipped);
            }
        }

        [Fact]
        public void License_service_refuses_every_key_and_holds_none()
        {
            string folder = Product.NewFolder();

            Assert.Equal(-10, Product.Code("license", "/add", Path.Combine(folder, "missing.key")));
            // An empty key file gives 0, while a filled one gives -8.
            Assert.Equal(0, Product.Code("license", "/add", Product.WriteFile(folder, "empty.key", "")));
            Assert.Equal(-8, Product.Code("license", "/add", Product.WriteFile(folder, "filled.key", "KEY-1234")));
            Assert.Equal(0, Product.Code("license", "/check"));
            Assert.Equal(0, Product.Code("license", "/del"));
            // Two switches together give -2, as does no switch at all.
            Assert.Equal(-2, Product.Code("license", "/check", "/del"));
            Assert.Equal(-2, Product.Code("license"));
        }
    }
}
