/*
 * Checks that each worksheet extractor turns a page built by ExtractorPages into a filled
 * MeetInfo, and that week titles give the right date. Fill asserts the page was accepted and the
 * week marked loaded, and AssertLessons compares all four lesson slots and the skill list at once.
 * The 2019 test passes no language object, so it sets the thread's UI culture to ru-RU and
 * restores it in finally. The invalid-page cases build a 2021 page and either give it a title that
 * is not a week or drop its closing song.
 */
namespace TeoSchool.Tests.Worksheets
{
    using System;
    using System.Globalization;
    using System.Threading;
    using global::TeoSchool.Code;
    using global::TeoSchool.Code.Entity;
    using global::TeoSchool.Code.Parser;
    using Xunit;

    /// <summary>Each extractor on a page of its layout (in one class, so they run one at a time: MeetResources.Culture is static).</summary>
    public class ExtractorTests
    {
        /// <summary>
        /// IsValid is checked first so that a rejected page fails here and not as a confusing
        /// mismatch in later asserts; Loaded being true afterwards shows the fill completed.
        /// </summary>
        private static MeetInfo Fill(WorksheetExtractor extractor)
        {
            Assert.True(extractor.IsValid);
            var meet = new MeetInfo();
            extractor.FillMeetInfoData(meet);
            Assert.True(meet.Loaded);
            return meet;
        }

        /// <summary>
        /// The four slots are compared by position, so an absent fourth part must be given as a
        /// null subject, 0 minutes and a null type. LessonSkills is compared as a whole array: the
        /// Bible reading's lesson first, then the three ministry parts, then 0 for the empty slot.
        /// </summary>
        internal static void AssertLessons(MeetInfo meet, string[] subjects, int[] minutes, LessonType?[] types, int[] skills)
        {
            Assert.Equal(subjects, new[] { meet.Lesson1Subject, meet.Lesson2Subject, meet.Lesson3Subject, meet.Lesson4Subject });
            Assert.Equal(minutes, new[] { meet.Lesson1Minutes, meet.Lesson2Minutes, meet.Lesson3Minutes, meet.Lesson4Minutes });
            Assert.Equal(types, new[] { meet.Lesson1Type, meet.Lesson2Type, meet.Lesson3Type, meet.Lesson4Type });
            Assert.Equal(skills, meet.LessonSkills);
        }

        [Fact]
        public void Worksheet2024ExtractorFillsWeek()
        {
            // The title "6-12 мая" with the year 2024 gives Monday 6 May 2024; with no closing
            // text the songs are 11, 22 and the default 33.
            var extractor = new Worksheet2024Extractor(ExtractorPages.Page2024("6-12 мая", ExtractorPages.Russian), 2024, new RussianJwLanguage());
            var meet = Fill(extractor);

            Assert.Equal(new DateTime(2024, 5, 6), extractor.WeekFrom);
            Assert.Equal(new[] { 11, 22, 33 }, new[] { meet.Song1, meet.Song2, meet.Song3 });
            // Lesson1Material is the text after the "(3 мин.)" prefix with the link text kept,
            // which gives "По домам (урок 1)".
            Assert.Equal(new[] { "ИСАЙЯ 1, 2", "Тема сокровищ", "Иса 1:1-9", "По домам (урок 1)" }, new[] { meet.Material, meet.ThreasuresSubject, meet.BibleReadMaterial, meet.Lesson1Material });
            // Items 4 to 6 fill lessons 1 to 3, and the talk item maps to LessonType.Speak. The
            // skills are 10 from the reading link, then 1, 3 and 7 from the ministry links.
            AssertLessons(meet, new[] { "Начинаем разговор", "Развиваем интерес", "Речь", null }, new[] { 3, 4, 5, 0 },
                new LessonType?[] { LessonType.FirstSpeak, LessonType.SecondSpeak, LessonType.Speak, null }, new[] { 10, 1, 3, 7, 0 });
            // The last numbered item (the congregation study) is no talk, so the second talk is left empty.
            Assert.Equal(new object[] { "Нужды собрания", 15, "Обсуждение", WorksheetExtractor.ChristianLivingSpeechNotExists },
                new object[] { meet.Speech1Subject, meet.Speech1Minutes, meet.Speech1, meet.Speech2Subject });
        }

        [Theory]
        [InlineData("Песня 33", 33)]
        [InlineData("Песня с конгресса «Радость»", 2024)]
        public void Worksheet2024ClosingSongIsNumberOrConventionYear(string closing, int song3)
        {
            // The closing argument replaces the bold text of the final h3. In the second case that
            // text has no number, and the expected third song is 2024, the year passed to the
            // constructor.
            var extractor = new Worksheet2024Extractor(ExtractorPages.Page2024("6-12 мая", ExtractorPages.Russian, closing), 2024, new RussianJwLanguage());

            Assert.Equal(song3, extractor.Songs[2]);
        }

        [Fact]
        public void Worksheet2021ExtractorFillsWeek()
        {
            // The default suffix gives the 2021–2023 layout, and "2-8 мая" with the year 2022
            // gives Monday 2 May 2022.
            var extractor = new Worksheet2021Extractor(ExtractorPages.Page2021("2-8 мая"), 2022, new RussianJwLanguage());
            var meet = Fill(extractor);

            Assert.Equal(new DateTime(2022, 5, 2), extractor.WeekFrom);
            Assert.Equal(new[] { 1, 2, 3 }, new[] { meet.Song1, meet.Song2, meet.Song3 });
            Assert.Equal(new[] { "БЫТИЕ 1, 2", "Тема сокровищ", "Быт 1:1-19", "Материал 1 (th урок 2)" }, new[] { meet.Material, meet.ThreasuresSubject, meet.BibleReadMaterial, meet.Lesson1Material });
            // In this layout the third ministry part, "Изучение Библии", maps to BibleStudy rather
            // than Speak. Its skills are 5, 2, 6 and 8, taken from the th links.
            AssertLessons(meet, new[] { "Первый разговор", "Повторное посещение", "Изучение Библии", null }, new[] { 3, 4, 5, 0 },
                new LessonType?[] { LessonType.FirstSpeak, LessonType.SecondSpeak, LessonType.BibleStudy, null }, new[] { 5, 2, 6, 8, 0 });
            // The two talks share 15 minutes.
            Assert.Equal(new object[] { "Речь", 10, "Текст речи", "Нужды собрания", "Обсуждение" },
                new object[] { meet.Speech1Subject, meet.Speech1Minutes, meet.Speech1, meet.Speech2Subject, meet.Speech2 });
        }

        [Fact]
        public void Worksheet2019ExtractorFillsWeekWithUiCulture()
        {
            // The culture is saved so finally can restore it; without this, later tests on the
            // same thread would run under ru-RU.
            var uiCulture = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("ru-RU");
            try
            {
                // An empty suffix gives the class names of the up-to-2020 layout, and the first
                // talk is set to 15 minutes. This constructor takes no language object, which is
                // why ru-RU is set above.
                var extractor = new Worksheet2019Extractor(ExtractorPages.Page2021("6-12 мая", string.Empty, 15), 2019);
                var meet = Fill(extractor);

                Assert.Equal(new DateTime(2019, 5, 6), extractor.WeekFrom);
                AssertLessons(meet, new[] { "Первый разговор", "Повторное посещение", "Изучение Библии", null }, new[] { 3, 4, 5, 0 },
                    new LessonType?[] { LessonType.FirstSpeak, LessonType.SecondSpeak, LessonType.BibleStudy, null }, new[] { 5, 2, 6, 8, 0 });
                // A first talk of 15 minutes leaves none to the second.
                Assert.Equal(new object[] { 15, WorksheetExtractor.ChristianLivingSpeechNotExists }, new object[] { meet.Speech1Minutes, meet.Speech2Subject });
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }

        [Theory]
        [InlineData("Содержание", 3)]
        [InlineData("2-8 мая", 2)]
        public void PageWithoutWeekTitleOrThreeSongsIsInvalid(string title, int songs)
        {
            var page = ExtractorPages.Page2021(title);
            // With two songs the closing-song paragraph is removed. "Содержание" keeps all three
            // songs but is not a week title.
            if (songs < 3)
                page = page.Replace("<p>Песня 3 и молитва</p>", string.Empty);

            Assert.False(new Worksheet2021Extractor(page, 2022, new RussianJwLanguage()).IsValid);
        }

        /// <summary>Titles give the month in the genitive; its first three letters must be the culture's month abbreviation. Mono's ru-RU data has
        /// "янв.", "февр.", "март"..., so of the Russian months only May parses there (Windows has "янв", "фев", "мар"...).</summary>
        [Theory]
        [InlineData("uk-UA", "січня", 1)]
        [InlineData("uk-UA", "лютого", 2)]
        [InlineData("uk-UA", "березня", 3)]
        [InlineData("uk-UA", "квітня", 4)]
        [InlineData("uk-UA", "травня", 5)]
        [InlineData("uk-UA", "червня", 6)]
        [InlineData("uk-UA", "липня", 7)]
        [InlineData("uk-UA", "серпня", 8)]
        [InlineData("uk-UA", "вересня", 9)]
        [InlineData("uk-UA", "жовтня", 10)]
        [InlineData("uk-UA", "листопада", 11)]
        [InlineData("uk-UA", "грудня", 12)]
        [InlineData("ru-RU", "мая", 5)]
        [InlineData("ru-RU", "МАЯ", 5)]
        public void WeekTitleMonthParsesWithLanguageCulture(string culture, string month, int expected)
        {
            // List.Find returns null when no language has this culture name, and the next line
            // would then throw.
            var language = JwLanguage.AllLanguages.Find(l => l.GetCultureInfo().Name == culture);

            // The day "3" and the month word with the year 2024 must give the 3rd of that month in
            // 2024. The "МАЯ" case expects capitals to parse the same as lower case.
            Assert.Equal(new DateTime(2024, expected, 3), new MeetWeekDateParser(language.GetCultureInfo(), 2024).GetDate("3", month));
        }
    }
}
