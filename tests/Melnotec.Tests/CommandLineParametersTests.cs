/*
 * Checks how CommandLineParameters splits a melnotec command line, and how its key checks and its
 * reading of numeric keys refuse bad input. Each test builds the parameters through Parse.
 */
using System;
using Enterprise.Melnotec;
using Enterprise.Melnotec.Implementation;
using Xunit;

namespace Melnotec.Tests
{
    public class CommandLineParametersTests
    {
        /// <summary>
        /// Hands the parser the Flags of a new ShellInfoProvider, as the other test files do when
        /// they build CommandLineParameters directly.
        /// </summary>
        private static CommandLineParameters Parse(params string[] arguments)
        {
            return new CommandLineParameters(arguments, new ShellInfoProvider().Flags);
        }

        [Fact]
        public void Splits_command_flags_keys_with_values_and_items()
        {
            var parameters = Parse("SCAN", "/AV", "Item", "/RA", "/Tmp/Report.TXT", "/tmp/Folder", "/timeout");

            // The command and the key names come back lowercased and without their slash. The
            // value taken by /RA is lowercased too, while the items "Item" and "/tmp/Folder" keep
            // their case. "/tmp/Folder" stays an item although it starts with a slash.
            Assert.Equal("scan", parameters.Command);
            Assert.Equal("", parameters.Keys["av"]);
            Assert.Equal("/tmp/report.txt", parameters.Keys["ra"]);
            // "/timeout" is the last argument, so it has no value and GetKeyValueOrEmpty gives ""
            // for it, as Keys does for /AV.
            Assert.Equal("", parameters.GetKeyValueOrEmpty("timeout"));
            Assert.Equal(new[] { "Item", "/tmp/Folder" }, parameters.Items);
            // ToString gives back the arguments as written, case included, joined by single
            // spaces.
            Assert.Equal("SCAN /AV Item /RA /Tmp/Report.TXT /tmp/Folder /timeout", parameters.ToString());
            // An argument list with no command at all is refused.
            Assert.Throws<ArgumentException>(() => Parse());
        }

        [Fact]
        public void Key_checks_throw_argument_exceptions_naming_the_keys()
        {
            // Two of the three license modes are given, for the one-of checks below.
            var twoModes = Parse("license", "/check", "/del");

            // With two mode keys present the check throws. Its message lists every key it was
            // given, each with its slash, in quotes and in the order passed.
            var exception = Assert.Throws<ArgumentException>(() => twoModes.CheckThatContainsOnlyOneFromMutuallyExclusiveKeys("add", "check", "del"));
            Assert.Contains("'/add', '/check', '/del'", exception.Message);
            // No mode key at all fails the same check; exactly one, as in the next line, passes.
            Assert.Throws<ArgumentException>(() => Parse("license").CheckThatContainsOnlyOneFromMutuallyExclusiveKeys("add", "check"));
            Parse("license", "/del").CheckThatContainsOnlyOneFromMutuallyExclusiveKeys("add", "check", "del");

            // This check fails only when two of the named keys are present: /check with /del
            // fails, while /check with the absent /add passes.
            Assert.Throws<ArgumentException>(() => twoModes.CheckDoesNotContainMutuallyExclusiveKeys("check", "del"));
            twoModes.CheckDoesNotContainMutuallyExclusiveKeys("check", "add");

            // Items are compared without regard to case, so "ON" and "off" count as the exclusive
            // items "on" and "off".
            Assert.Throws<ArgumentException>(() => Parse("safescan", "ON", "off").CheckDoesNotContainMutuallyExclusiveItems("on", "off"));
            Parse("safescan", "ON", "other").CheckDoesNotContainMutuallyExclusiveItems("on", "off");

            // A key outside the allowed list is named in the message.
            Assert.Contains("'/del'", Assert.Throws<ArgumentException>(() => twoModes.CheckThatContainsOnlySpecifiedKeys("check")).Message);
        }

        [Theory]
        [InlineData("-1")]
        [InlineData("ten")]
        [InlineData("")]
        public void Nonnegative_key_value_refuses_what_is_not_a_nonnegative_number(string value)
        {
            // A negative number, a word and an empty value all raise ArgumentException instead of
            // giving a number.
            Assert.Throws<ArgumentException>(() => Parse("scan", "/timeout", value).GetNonnegativeKeyValue("timeout"));
        }
    }
}
