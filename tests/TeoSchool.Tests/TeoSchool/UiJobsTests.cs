namespace TeoSchool.Tests
{
    using System;
    using global::TeoSchool.Code;
    using Xunit;

    /// <summary>
    /// The non-WPF parts of the windows' jobs.
    /// </summary>
    public class UiJobsTests
    {
        [Fact]
        public void CharDictionaryListsEachCharacterOnceWithItsCode()
        {
            // MeetParserWindow's "Словарь" shows the characters of the pasted page, so that a
            // no-break space or a look-alike letter can be put into the worksheet regexes.
            var dictionary = new MeetInfoParser().GetCharDictionary("б а\u00A0аa");

            Assert.Equal(string.Join(Environment.NewLine, " \t0020", "a\t0061", "\u00A0\t00A0", "а\t0430", "б\t0431"), dictionary);
        }
    }
}
