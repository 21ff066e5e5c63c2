/*
 * Checks the text that the three report builders write for scanned items and for their closing
 * statistics, by feeding ReportItem values to a builder and catching its lines in memory. An item
 * line is tab-separated: time, object, result text, verdict, duration, technology and an overtime
 * mark. Statistics lines start with "; " and a name. The builders differ in which results they
 * accept and how they word them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Enterprise.Common.Melnotec;
using Enterprise.Melnotec.Report;
using Xunit;

namespace Melnotec.Tests
{
    public class ReportBuilderTests
    {
        /// <summary>
        /// Keeps each line the builder writes, so tests can pick lines by index.
        /// </summary>
        private sealed class LinesWriter : IReportWriter
        {
            public List<string> Lines { get; } = new List<string>();

            public void WriteLine(string message)
            {
                Lines.Add(message);
            }
        }

        /// <summary>
        /// One fixed start time for every item, so the first field of each line is known.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2026, 1, 2, 15, 4, 5);

        private static string[] Fields(LinesWriter writer, int line)
        {
            return writer.Lines[line].Split('\t');
        }

        private static string Statistic(LinesWriter writer, string name)
        {
            // Takes the single statistics line with the given name and keeps the text after its
            // last colon. That suits counts, but not the total time, whose value contains colons.
            return writer.Lines.Single(line => line.StartsWith("; " + name + ":")).Split(':').Last().Trim();
        }

        private static void Write(ReportBuilderBase builder, MelnotecResult result, string verdict = "verdict", double seconds = 1)
        {
            // Every item has the object "object" and the technology "av". Left out, the verdict is
            // "verdict" and the duration one second.
            builder.WriteReportItemInformation(new ReportItem(Start, TimeSpan.FromSeconds(seconds), result, verdict, "av", "object"));
        }

        [Fact]
        public void Common_builder_writes_results_verdicts_overtime_and_statistics()
        {
            var writer = new LinesWriter();
            // Items that take longer than five seconds are marked overtime.
            var builder = new CommonReportBuilder(writer, TimeSpan.FromSeconds(5));

            // Six seconds is over the five-second limit, so only this line gets "overtime" in its
            // last field.
            Write(builder, MelnotecResult.VirusDetected, "EICAR", 6);
            Write(builder, MelnotecResult.OK);
            Write(builder, MelnotecResult.ArchivePassword);
            Write(builder, MelnotecResult.FatalError);
            builder.WriteScanningStatistics();

            Assert.Equal(new[] { "2026-01-02 15:04:05", "object", "detected", "EICAR", "00:00:06", "av", "overtime" }, Fields(writer, 0));
            // For an OK result the verdict passed in is not written, and the overtime field stays
            // empty.
            Assert.Equal(new[] { "ok", "", "" }, new[] { Fields(writer, 1)[2], Fields(writer, 1)[3], Fields(writer, 1)[6] });
            Assert.Equal("password protected", Fields(writer, 2)[2]);
            Assert.Equal("processing error", Fields(writer, 3)[2]);
            Assert.Equal("4", Statistic(writer, "Processed_objects"));
            // Total_ok is 2 although only one item is OK, so one of the other results also counts
            // there. Detected, password protected and errors count one each.
            Assert.Equal("2", Statistic(writer, "Total_ok"));
            Assert.Equal("1", Statistic(writer, "Total_detected"));
            Assert.Equal("1", Statistic(writer, "Password protected"));
            Assert.Equal("1", Statistic(writer, "Errors"));
            // Checked as a whole line because Statistic splits at colons. The durations 6 + 1 + 1
            // + 1 seconds give 00:00:09.
            Assert.Equal("; Total time spent: 00:00:09", writer.Lines.Single(line => line.StartsWith("; Total time")));
        }

        [Fact]
        public void Antispam_builder_detects_spam_only()
        {
            var writer = new LinesWriter();
            // TimeSpan.MaxValue as the limit keeps any item from being overtime.
            var builder = new AntispamReportBuilder(writer, TimeSpan.MaxValue);

            Write(builder, MelnotecResult.SpamDetected, "GTUBE");
            // ThreateningError is written as "timeout", and its verdict "lost" is dropped.
            Write(builder, MelnotecResult.ThreateningError, "lost");
            builder.WriteScanningStatistics();

            Assert.Equal(new[] { "detected", "GTUBE" }, Fields(writer, 0).Skip(2).Take(2));
            Assert.Equal(new[] { "timeout", "" }, Fields(writer, 1).Skip(2).Take(2));
            Assert.Equal("1", Statistic(writer, "Total_detected"));
            // The antispam builder throws InvalidEnumValueException for a virus result.
            Assert.Throws<Enterprise.Common.InvalidEnumValueException>(() => Write(builder, MelnotecResult.VirusDetected));
        }

        [Theory]
        [InlineData(AntiphishingScannerType.Antiphishing, "detected", "undefined")]
        [InlineData(AntiphishingScannerType.Wmuf, "undefined", "detected")]
        public void Antiphishing_builder_tells_its_own_technology_from_the_other(AntiphishingScannerType scannerType, string phishing, string webThreat)
        {
            var writer = new LinesWriter();
            // The scanner type decides which of the two offline results this builder counts as its
            // own detection.
            var builder = new AntiphishingReportBuilder(writer, TimeSpan.MaxValue, scannerType);

            Write(builder, MelnotecResult.PhishingOffline);
            Write(builder, MelnotecResult.WebThreatMitigationOffline);
            builder.WriteScanningStatistics();

            // Both lines get fixed verdict texts, "determ_ap" and "offline_wmuf", in place of the
            // verdict passed in. Only the result field depends on the scanner type.
            Assert.Equal(new[] { phishing, "determ_ap" }, Fields(writer, 0).Skip(2).Take(2));
            Assert.Equal(new[] { webThreat, "offline_wmuf" }, Fields(writer, 1).Skip(2).Take(2));
            Assert.Equal("1", Statistic(writer, "Total_detected"));
            // The name has a trailing space, so the line matched starts "; Total_other_tech :".
            // The result left "undefined" is the one counted here.
            Assert.Equal("1", Statistic(writer, "Total_other_tech "));
        }
    }
}
