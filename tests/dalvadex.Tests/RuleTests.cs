/*
 * Table-driven xUnit theories that pin the input rules of the postal code, tracking number and
 * phone helpers. Each InlineData row is one input with its expected verdict, and for tracking
 * numbers also the exact message returned through the out parameter. The rows cover null, wrong
 * lengths, stray letters and the other country's format, so any change to a helper's rules shows
 * up as a failing row.
 */
using Xunit;
using dalvadex.Helpers;
using dalvadex.Validation;

namespace dalvadex.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Five digits or ZIP+4 pass; four digits, a two-digit extension, a letter, a Canadian code
        /// and null all fail.
        /// </summary>
        [Theory]
        [InlineData("45177", true)]
        [InlineData("45177-1234", true)]
        [InlineData("4517", false)]
        [InlineData("45177-12", false)]
        [InlineData("4517A", false)]
        [InlineData("K1A 0B1", false)]
        [InlineData(null, false)]
        public void DomesticZipCodes(string zip, bool valid) => Assert.Equal(valid, PostalCodes.IsValidDomesticZipCode(zip));

        /// <summary>
        /// "m5v3l9" expects lowercase without a space to be accepted, and the D and W rows expect
        /// those first letters to be rejected while K is accepted.
        /// </summary>
        [Theory]
        [InlineData("K1A 0B1", true)]
        [InlineData("m5v3l9", true)]
        [InlineData("D1A 0B1", false)]
        [InlineData("W1A 0B1", false)]
        [InlineData("K1A 0B", false)]
        [InlineData("45177", false)]
        [InlineData(null, false)]
        public void CanadianPostalCodes(string zip, bool valid) => Assert.Equal(valid, PostalCodes.IsValidCanadianZipCode(zip));

        /// <summary>
        /// "12-3456789" is expected to pass, so the hyphen does not count against the 9 or 10 digit
        /// rule. Valid rows expect an empty message, not null. "12345678A", empty and null report
        /// the only-numbers message rather than the length one.
        /// </summary>
        [Theory]
        [InlineData("123456789", true, "")]
        [InlineData("1234567890", true, "")]
        [InlineData("12-3456789", true, "")]
        [InlineData("12345678", false, "Tracking Number must be 9 or 10 digits.")]
        [InlineData("12345678901", false, "Tracking Number must be 9 or 10 digits.")]
        [InlineData("12345678A", false, "Tracking Number must contain only numbers.")]
        [InlineData("", false, "Tracking Number must contain only numbers.")]
        [InlineData(null, false, "Tracking Number must contain only numbers.")]
        public void ProNumbers(string pro, bool valid, string error)
        {
            Assert.Equal(valid, Shared.ValidateRLPro(pro, out var message));
            Assert.Equal(error, message);
        }

        /// <summary>
        /// Only the parenthesised form passes; dashes in place of the area-code brackets fail.
        /// </summary>
        [Theory]
        [InlineData("(513) 555-0142", true)]
        [InlineData("513-555-0142", false)]
        [InlineData("(513) 555-014", false)]
        [InlineData(null, false)]
        public void PhoneFormat(string phone, bool valid) => Assert.Equal(valid, Shared.ValidatePhone(phone));

        /// <summary>
        /// Ten digits with any separators are expected to come back as "(513) 555-0142". A
        /// seven-digit number comes back unchanged, and null stays null.
        /// </summary>
        [Theory]
        [InlineData("5135550142", "(513) 555-0142")]
        [InlineData("513.555.0142", "(513) 555-0142")]
        [InlineData("(513) 555-0142", "(513) 555-0142")]
        [InlineData("555-0142", "555-0142")]
        [InlineData(null, null)]
        public void PhoneFormatting(string phone, string formatted) => Assert.Equal(formatted, Shared.FormatPhone(phone));
    }
}
