/*
 * Checks the commands that start and stop the galletia service and handle its dumps and log files,
 * using Product to run melnotec in-process and to read the Logs folder. This class has no
 * constructor or Dispose, unlike ScanTests, so each test brings the service into the state it
 * needs and stops it again.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Melnotec.Tests
{
    public class ServiceCommandsTests
    {
        [Fact]
        public void Product_starts_and_stops_the_service_that_productstate_reports()
        {
            // productstate gives -9 while the service is down and 0 while it runs.
            Product.StopService();
            Assert.Equal(-9, Product.Code("productstate"));
            try
            {
                Assert.Equal(0, Product.Code("product", "/start"));
                Assert.Equal(0, Product.Code("productstate"));
            }
            finally
            {
                // Stopping sits in finally, so a failed check above does not leave the service
                // running for later tests.
                Assert.Equal(0, Product.Code("product", "/stop"));
            }
            Assert.Equal(-9, Product.Code("productstate"));
            // The last log line records the stop.
            Assert.Contains("galletia stopped", File.ReadAllLines(Path.Combine(Product.Logs, "galletia.log")).Last());
            // /start and /stop exclude each other, and one of them is required, so both lines give
            // -2.
            Assert.Equal(-2, Product.Code("product", "/start", "/stop"));
            Assert.Equal(-2, Product.Code("product"));
        }

        [Fact]
        public void Dumps_creates_finds_copies_and_clears_dumps_of_the_service()
        {
            string copies = Product.NewFolder();
            Product.StartService();
            try
            {
                // /clear gives 1 both with no dumps and after removing one below.
                Assert.Equal(1, Product.Code("dumps", "/clear"));
                // Listing gives 1 while there are no dumps and 0 once there is one.
                Assert.Equal(1, Product.Code("dumps"));
                // /create needs /timeout; with one second it writes a single galletia_*.dmp into
                // Logs.
                Assert.Equal(-2, Product.Code("dumps", "/create"));
                Assert.Equal(0, Product.Code("dumps", "/create", "/timeout", "1"));
                Assert.Single(Directory.GetFiles(Product.Logs, "galletia_*.dmp"));
                Assert.Equal(0, Product.Code("dumps"));
                Assert.Equal(0, Product.Code("dumps", "/copyto", copies));
                Assert.Single(Directory.GetFiles(copies, "galletia_*.dmp"));
                Assert.Equal(1, Product.Code("dumps", "/clear"));
                Assert.Empty(Directory.GetFiles(Product.Logs, "*.dmp"));
                // Copying with no dumps left gives -3, as does creating a dump after the service
                // is stopped.
                Assert.Equal(-3, Product.Code("dumps", "/copyto", copies));
            }
            finally
            {
                Product.StopService();
            }
            Assert.Equal(-3, Product.Code("dumps", "/create", "/timeout", "1"));
        }

        [Fact]
        public void Traces_copies_and_clears_the_logs_of_the_service()
        {
            // The Traces subfolder does not exist yet, so copyto has to create it.
            string copies = Path.Combine(Product.NewFolder(), "Traces");
            // A start and a stop leave galletia.log in Logs for the copy.
            Product.StartService();
            Product.StopService();

            // copyto and clear are given as items, without a slash.
            Assert.Equal(0, Product.Code("traces", "copyto", copies));
            Assert.True(File.Exists(Path.Combine(copies, "galletia.log")));
            Assert.Equal(0, Product.Code("traces", "clear"));
            // clear removes every file in Logs.
            Assert.Empty(Directory.GetFiles(Product.Logs));
            // copyto without a target folder gives -2.
            Assert.Equal(-2, Product.Code("traces", "copyto"));
        }
    }
}
