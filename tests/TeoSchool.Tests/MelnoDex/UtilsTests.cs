/*
 * Pins down MelnoDex helper behaviour with small inputs. The helpers cover Monday rounding of
 * dates, a memorial-week lookup, e-mail detection and truncation. They also cover HTML text
 * extraction, list fallback, number parsing that returns null on failure, and reading or writing
 * properties by dotted path. Most are extension methods called on the tested value, so the null
 * cases check that the helpers themselves cope with a null receiver.
 */
namespace TeoSchool.Tests.MelnoDex
{
    using System;
    using System.Collections.Generic;
    using global::MelnoDex;
    using global::MelnoDex.Common;
    using Xunit;

    /// <summary>The text, date and number rules TeoSchool's parsers and windows rely on.</summary>
    public class UtilsTests
    {
        [Theory]
        [InlineData("2024-03-04 15:30", "2024-03-04")] // a Monday stays, without its time
        [InlineData("2024-03-03 10:00", "2024-03-04")] // Sunday goes forward, never back
        public void FindNearestMondayGoesForwardToMonday(string date, string monday)
        {
            // Comparing with a date-only value shows that the time part is dropped as well as the
            // day being moved.
            Assert.Equal(DateTime.Parse(monday), DateTime.Parse(date).FindNearestMonday());
        }

        [Theory]
        [InlineData("2023-04-03", true)]  // the week holding Tuesday 2023-04-04
        [InlineData("2023-03-27", false)]
        [InlineData("2023-04-10", false)]
        public void IsMemorialWeekFindsTheWeekOfTheListedDate(string weekFrom, bool expected)
        {
            // Only a week whose start lies in the listed week matches; starts one week earlier or
            // later give false.
            Assert.Equal(expected, DateUtils.IsMemorialWeek(DateTime.Parse(weekFrom)));
        }

        [Theory]
        [InlineData("brother@mail.ru", true)]
        [InlineData("Name <brother@mail.ru>", true)]
        [InlineData("brother@", false)]
        [InlineData(null, false)]
        public void IsEmailFindsAnAddressInTheText(string text, bool expected)
        {
            // The second case shows the address may sit inside other text; an address with nothing
            // after "@" and a null text both give false.
            Assert.Equal(expected, text.IsEmail());
        }

        [Theory]
        [InlineData("abc", 4, "abc")]
        [InlineData("abcd", 4, "abc..")]
        public void TruncateTextCutsAtMaxLength(string text, int max, string expected)
        {
            // "abc" is shorter than 4 and comes back unchanged. "abcd" has length 4, equal to max,
            // yet is still cut to "abc" followed by "..", so the result is five characters, longer
            // than max.
            Assert.Equal(expected, text.TruncateText(max));
        }

        [Fact]
        public void HtmlHelpersKeepOnlyTheText()
        {
            const string html = "Тема: <strong>Песня 12</strong> и <em>молитва</em>";
            // RemoveHtmlTagsText keeps all text and drops only the tags. GetInnerHtmlText is
            // expected to drop the text before the first tag as well. Whitespace-only or empty
            // input gives null, not an empty string.
            Assert.Equal("Тема: Песня 12 и молитва", html.RemoveHtmlTagsText());
            Assert.Equal("Песня 12 и молитва", html.GetInnerHtmlText());
            Assert.Null(" ".GetInnerHtmlText());
            Assert.Null("".RemoveHtmlTagsText());
        }

        [Fact]
        public void GetFirstListNotEmptySkipsNullAndEmptyLists()
        {
            var empty = new List<string>();
            var brothers = new List<string> { "Иванов" };

            // The receiver counts as the first candidate: the empty receiver and null are skipped,
            // and the non-empty list comes back as the same instance.
            Assert.Same(brothers, empty.GetFirstListNotEmpty(null, brothers));
            // When no candidate has items, the receiver itself is returned rather than null.
            Assert.Same(empty, empty.GetFirstListNotEmpty(null, new List<string>()));
        }

        [Theory]
        [InlineData("42", 42)]
        [InlineData("4a", null)]
        [InlineData(null, null)]
        public void ConvertToIntGivesNullForNonNumbers(string text, int? expected)
        {
            // A partly numeric text such as "4a" gives null, not its leading digits.
            Assert.Equal(expected, text.ConvertToInt());
        }

        [Theory]
        [InlineData("79001234567", 79001234567L)]
        [InlineData("+7 900 123", null)]
        public void ConvertToLongGivesNullForNonNumbers(string text, long? expected)
        {
            // A value beyond int range parses; spaces or a plus sign make the whole text give
            // null.
            Assert.Equal(expected, ConvertUtils.ConvertToLong(text));
        }

        [Fact]
        public void PropertyHelpersFollowDottedPaths()
        {
            var item = new Tuple<Version>(new Version(1, 2));
            var target = new UriBuilder();

            target.UpdateProperty("Host", "example.org");
            // An unknown property name is expected to be ignored without an exception, since the
            // test goes on afterwards.
            target.UpdateProperty("NoSuchProperty", 1);

            // "Item1.Minor" reads Item1 and then Minor of that Version. An unknown name at the
            // second step yields null.
            Assert.Equal(2, item.GetPropertyValue("Item1.Minor"));
            Assert.Null(item.GetPropertyValue("Item1.NoSuchProperty"));
            Assert.Equal("example.org", target.Host);
        }
    }
}
