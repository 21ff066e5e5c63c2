/*
 * Checks several product rules: how operation results turn into melnotec result codes, how two
 * update component results combine into the worse one, the range kept for license days, and how
 * AntiphishingScanningItem reads a mail file. The command tests replace the product calls with
 * fixed results through two small subclasses, so Execute maps a known value without a running
 * service.
 */
using System;
using System.IO;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Melnotec;
using Enterprise.Melnotec.Commands;
using Enterprise.Melnotec.Implementation;
using Enterprise.Melnotec.Implementation.Antiphishing;
using Enterprise.Melnotec.Interface;
using Xunit;

namespace Melnotec.Tests
{
    public class ResultRulesTests
    {
        /// <summary>
        /// Returns from ProductState the state it was given, so only the mapping in
        /// ProductStateCommandBase is exercised.
        /// </summary>
        private sealed class FixedProductState : ProductStateCommandBase
        {
            private readonly ProductStateOperationResult _result;

            public FixedProductState(ProductStateOperationResult result)
            {
                _result = result;
            }

            protected override ProductStateOperationResult ProductState()
            {
                return _result;
            }
        }

        /// <summary>
        /// Returns the given result from Update and no report lines, so Execute only maps the
        /// result.
        /// </summary>
        private sealed class FixedUpdate : UpdateCommandBase
        {
            private readonly UpdateOperationResult _result;

            public FixedUpdate(UpdateOperationResult result)
            {
                _result = result;
            }

            protected override UpdateOperationResult Update(UpdateOperationParameters parameters)
            {
                return _result;
            }

            protected override string[] GetUpdateReports()
            {
                return new string[0];
            }
        }

        /// <summary>
        /// A command line with just a command and no keys or items, which is enough for both fixed
        /// commands.
        /// </summary>
        private static readonly CommandLineParameters NoArguments = new CommandLineParameters(new[] { "command" }, new ShellInfoProvider().Flags);

        /// <summary>
        /// Success maps to 0, a switched-off component to 1, and failures to negative codes.
        /// ProductNotReady gives -9, the code that ScanTests and ServiceCommandsTests see when the
        /// service is stopped.
        /// </summary>
        [Theory]
        [InlineData(ProductStateOperationResult.Ok, 0)]
        [InlineData(ProductStateOperationResult.Fail, -3)]
        [InlineData(ProductStateOperationResult.ProductNotReady, -9)]
        [InlineData(ProductStateOperationResult.ComponentOff, 1)]
        [InlineData(ProductStateOperationResult.ProcessCrash, -20)]
        public void Product_state_maps_to_its_result_code(ProductStateOperationResult state, int code)
        {
            Assert.Equal(code, new FixedProductState(state).Execute(NoArguments).Result);
        }

        /// <summary>
        /// Ok and NothingToUpdate give 0 and 1, a needed reboot gives 2, and failures give -4 to
        /// -6.
        /// </summary>
        [Theory]
        [InlineData(UpdateOperationResult.Ok, 0)]
        [InlineData(UpdateOperationResult.NothingToUpdate, 1)]
        [InlineData(UpdateOperationResult.RebootIsNeeded, 2)]
        [InlineData(UpdateOperationResult.LicensingError, -4)]
        [InlineData(UpdateOperationResult.UpdateFailed, -5)]
        [InlineData(UpdateOperationResult.BasesCorrupted, -6)]
        public void Update_result_maps_to_its_result_code(UpdateOperationResult result, int code)
        {
            Assert.Equal(code, new FixedUpdate(result).Execute(NoArguments).Result);
        }

        /// <summary>
        /// Each pair is checked in both orders, so Combine must be symmetric. The cases rank the
        /// outcomes: a licensing error outranks corrupted bases, and corrupted or invalid bases
        /// outrank an unavailable source. An unavailable source with OK gives UpdateFailed. OK with
        /// NoUpdatesWhereFound gives Ok, and two NoUpdatesWhereFound give NothingToUpdate.
        /// </summary>
        [Theory]
        [InlineData(UpdateResultCode.NoUpdatesWhereFound, UpdateResultCode.NoUpdatesWhereFound, UpdateOperationResult.NothingToUpdate)]
        [InlineData(UpdateResultCode.OK, UpdateResultCode.NoUpdatesWhereFound, UpdateOperationResult.Ok)]
        [InlineData(UpdateResultCode.OK, UpdateResultCode.OK, UpdateOperationResult.Ok)]
        [InlineData(UpdateResultCode.CorruptedBases, UpdateResultCode.LicenseExpired, UpdateOperationResult.LicensingError)]
        [InlineData(UpdateResultCode.OK, UpdateResultCode.InvalidFormatUpdate, UpdateOperationResult.BasesCorrupted)]
        [InlineData(UpdateResultCode.CorruptedBases, UpdateResultCode.UpdateSourceUnavailable, UpdateOperationResult.BasesCorrupted)]
        [InlineData(UpdateResultCode.UpdateSourceUnavailable, UpdateResultCode.OK, UpdateOperationResult.UpdateFailed)]
        public void Combine_takes_the_worst_of_two_component_results(UpdateResultCode first, UpdateResultCode second, UpdateOperationResult combined)
        {
            Assert.Equal(combined, first.Combine(second));
            Assert.Equal(combined, second.Combine(first));
        }

        /// <summary>
        /// The reported days are clamped to 1–127: 0 becomes 1 and 400 becomes 127, while 30 and
        /// 127 pass unchanged.
        /// </summary>
        [Theory]
        [InlineData(0, 1)]
        [InlineData(30, 30)]
        [InlineData(127, 127)]
        [InlineData(400, 127)]
        public void License_days_till_expiration_stay_within_1_and_127(int days, int reported)
        {
            Assert.Equal(reported, new LicenseOperationResult(LicenseOperationResultCode.Ok, days).DayTillExpiration);
        }

        [Fact]
        public void License_days_till_expiration_are_not_negative()
        {
            // Negative days are refused with an exception when the result is built, not clamped to
            // 1.
            Assert.ThrowsAny<Exception>(() => new LicenseOperationResult(LicenseOperationResultCode.Ok, -1));
        }

        [Fact]
        public void Antiphishing_item_reads_its_properties_and_resolves_attachments_beside_it()
        {
            string folder = Product.NewFolder();
            // One "Name: value" property per line, in the order Subject, SessionClientAddress,
            // Attachments, Body. The lowercase "attachments" shows that names are matched without
            // regard to case.
            string mail = Product.WriteFile(folder, "mail.txt",
                "Subject: Hello\nSessionClientAddress: 127.0.0.1\nattachments: a.txt;b.jpg\nBody: first\nsecond\n");

            var item = new AntiphishingScanningItem(mail);

            Assert.Equal("Hello", item.Subject);
            Assert.Equal("127.0.0.1", item.SessionClientAddress);
            // Attachment names are split at ";" and made into paths in the folder of the mail
            // file.
            Assert.Equal(new[] { Path.Combine(folder, "a.txt"), Path.Combine(folder, "b.jpg") }, item.Attachments);
            // Body keeps everything after "Body: ", including the following lines and their line
            // breaks.
            Assert.Equal("first\nsecond\n", item.Body);
        }

        [Fact]
        public void Antiphishing_item_names_a_missing_property_and_its_line()
        {
            string mail = Product.WriteFile(Product.NewFolder(), "mail.txt", "Subject: Hello\nAttachments:\nBody: text\n");

            var exception = Assert.ThrowsAny<Exception>(() => new AntiphishingScanningItem(mail));

            Assert.Contains("property SessionClientAddress not found at line 2", exception.Message);
            string shortMail = Product.WriteFile(Product.NewFolder(), "mail.txt", "Subject: Hello\n");
            Assert.Contains("property SessionClientAddress not found at line 2", Assert.ThrowsAny<Exception>(() => new AntiphishingScanningItem(shortMail)).Message);
        }
    }
}
