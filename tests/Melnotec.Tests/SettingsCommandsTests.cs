/*
 * Checks the commands that change or report settings: safe scan, silent detection, debug mode,
 * traces, product info and component ids. Each command runs in-process, and the stored settings
 * are then read through a new ConfigurationManager. The settings persist between runs and tests,
 * so a test first sets the state it starts from. A check gives 9 when a mode is on and 10 when it
 * is off.
 */
using System.IO;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets.Logging;
using Enterprise.Configuration.Subsets.Miscellaneous;
using Xunit;

namespace Melnotec.Tests
{
    public class SettingsCommandsTests
    {
        /// <summary>
        /// Loads the settings anew on each call, so it shows what the last command stored.
        /// </summary>
        private static IDebuggingSettings DebuggingSettings()
        {
            return new ConfigurationManager().Load<IDebuggingSettings>();
        }

        [Fact]
        public void Safescan_sets_the_mode_that_a_later_run_checks()
        {
            // Makes sure safe scan starts off. The code is not checked, since it depends on the
            // earlier state.
            Product.Code("safescan", "off");

            // The item is read without regard to case. Switching the mode gives 2, and setting the
            // mode it already has gives 0.
            Assert.Equal(2, Product.Code("safescan", "ON"));
            Assert.Equal(0, Product.Code("safescan", "on"));
            Assert.Equal(9, Product.Code("safescan", "check"));
            Assert.True(DebuggingSettings().IsSafeScanModeEnabled);
            Assert.Equal(2, Product.Code("safescan", "off"));
            Assert.Equal(10, Product.Code("safescan", "check"));
            // An unknown item and both modes together are refused with -2.
            Assert.Equal(-2, Product.Code("safescan", "maybe"));
            Assert.Equal(-2, Product.Code("safescan", "on", "off"));
        }

        [Fact]
        public void Silentdetect_switches_antiphishing_silent_detection()
        {
            // Switching silent detection on needs /ap, and without it the last line gets -2. off
            // and check work with or without /ap.
            Assert.Equal(0, Product.Code("silentdetect", "on", "/ap"));
            var check = Product.Run("silentdetect", "check");
            Assert.Equal(9, check.Code);
            Assert.Contains("Antiphishing silent detect enabled", check.Output);
            Assert.Equal(0, Product.Code("silentdetect", "off"));
            Assert.Equal(10, Product.Code("silentdetect", "check", "/ap"));
            Assert.Equal(-2, Product.Code("silentdetect", "on"));
        }

        [Fact]
        public void Enabledebug_turns_debug_and_compliance_on_and_safe_scan_off()
        {
            // Safe scan is switched on first, so the check below can show that enabledebug turns
            // it off.
            Product.Code("safescan", "on");

            // enabledebug gives 2 and turns on debug mode and all compliance categories.
            Assert.Equal(2, Product.Code("enabledebug"));
            Assert.True(DebuggingSettings().IsDebugModeEnabled);
            Assert.True(DebuggingSettings().IsAllComplianceCategoriesShouldBeUsed);
            Assert.Equal(10, Product.Code("safescan", "check"));
            // enabledebug takes no items and no keys.
            Assert.Equal(-2, Product.Code("enabledebug", "now"));
            Assert.Equal(-2, Product.Code("enabledebug", "/ap"));
        }

        [Fact]
        public void Traces_on_enables_maximum_logging_of_every_component_and_off_of_none()
        {
            Assert.Equal(0, Product.Code("traces", "on"));
            // on lists the components av and ap, the ids that compid prints; off leaves the list
            // empty.
            Assert.Equal(new[] { "av", "ap" }, new ConfigurationManager().Load<ILoggerSettingsSubset2>().MaximumLoggingEnabledComponents);
            Assert.Equal(0, Product.Code("traces", "off"));
            Assert.Empty(new ConfigurationManager().Load<ILoggerSettingsSubset2>().MaximumLoggingEnabledComponents);
            Assert.Equal(-2, Product.Code("traces", "loud"));
        }

        [Fact]
        public void Productinfo_prints_the_report_and_appends_it_to_the_ra_file()
        {
            string report = Path.Combine(Product.NewFolder(), "info.txt");

            var run = Product.Run("productinfo", "/ra", report);

            Assert.Equal(0, run.Code);
            // The file gets the component lines with "\n" line ends, and all of its text is also
            // printed.
            Assert.Contains("ComponentID: [av, ap]\nComponentID_real: [av, ap]\n", File.ReadAllText(report));
            Assert.Contains(File.ReadAllText(report), run.Output);
            // /ra without a file name gives -2.
            Assert.Equal(-2, Product.Code("productinfo", "/ra"));
        }

        [Fact]
        public void Compid_prints_the_component_ids()
        {
            var run = Product.Run("compid");

            Assert.Equal(0, run.Code);
            Assert.Contains("ComponentID: [av, ap]", run.Output);
            // compid takes no items.
            Assert.Equal(-2, Product.Code("compid", "av"));
        }

        [Fact]
        public void Unknown_command_is_not_supported()
        {
            // An unknown command gives -1, not the -2 of a bad command line.
            Assert.Equal(-1, Product.Code("format"));
        }
    }
}
