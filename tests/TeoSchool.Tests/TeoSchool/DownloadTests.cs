/*
 * Tests the month-workbook download against the stub server. EPUB files written into the stub's
 * data folder stand for the issues the media API offers. WorkSheetDownloader runs inside a
 * separate AppDomain whose config points every API address at the stub. The weeks it fills come
 * back as JSON to be checked. A second test checks how the EPUB address is picked out of API JSON.
 */
namespace TeoSchool.Tests.Worksheets
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using global::TeoSchool.Code;
    using global::TeoSchool.Code.Entity;
    using global::TeoSchool.Code.Parser;
    using Newtonsoft.Json;
    using Xunit;

    /// <summary>The month's workbooks downloaded from the media API stand-in (stubs/media_stub.py) into MainSettings' weeks.</summary>
    public class DownloadTests : IClassFixture<StubServer>
    {
        private readonly StubServer stub;

        public DownloadTests(StubServer stub)
        {
            this.stub = stub;
        }

        /// <summary>Runs in an AppDomain whose config file points the media API (and the Telegram reports of
        /// missing past months) at the stand-in; it gives back the weeks asked for as MainSettings' JSON.</summary>
        private static void Download()
        {
            // Download is static and passed to DoCallBack, so it runs inside the other domain and
            // sees that domain's config. It starts from the meeting of a single week and then
            // reads back every week requested.
            WorkSheetDownloader.DownloadAsync(MainSettings.FindMeetByDate(new DateTime(2024, 5, 6)), new UkrainianJwLanguage(), CancellationToken.None).Wait();
            var weeks = (DateTime[])AppDomain.CurrentDomain.GetData("weeks");
            // Data crosses the domain boundary only through SetData and GetData, so the meetings
            // are packed into a JSON string and unpacked by the caller.
            AppDomain.CurrentDomain.SetData("meets", JsonConvert.SerializeObject(weeks.Select(MainSettings.FindMeetByDate)));
        }

        [Fact]
        public void DownloadAsyncFillsWeeksOfTheMonthsTheApiHolds()
        {
            var uk = ExtractorPages.Ukrainian;
            // One issue holds a contents page, two week pages and a week page named toc.xhtml; the
            // second issue holds a single week page.
            ExtractorPages.WriteEpub(Path.Combine(stub.DataDir, "mwb_K_202405.epub"),
                ("OEBPS/1.xhtml", "<html><head><title>Зміст</title></head></html>"),
                ("OEBPS/2.xhtml", ExtractorPages.Page2024("6-12 травня", uk)),
                ("OEBPS/3.xhtml", ExtractorPages.Page2024("3-9 червня", uk)),
                ("OEBPS/toc.xhtml", ExtractorPages.Page2024("13-19 травня", uk)));
            ExtractorPages.WriteEpub(Path.Combine(stub.DataDir, "mwb_K_202409.epub"), ("OEBPS/5.xhtml", ExtractorPages.Page2024("2-8 вересня", uk)));

            // All three API addresses point at the stub, so the download reaches no outside
            // service; the Telegram base loses its trailing slash.
            var domain = StubServer.DomainWithSettings("download", "JwMediaApiUrl", stub.Url + "apis/pub-media/GETPUBMEDIALINKS",
                "JwAppsMediaApiUrl", stub.Url + "GETPUBMEDIALINKS", "TelegramApiUrl", stub.Url.TrimEnd('/'));
            MeetInfo[] meets;
            try
            {
                // The weeks are deliberately out of calendar order, and they include one week that
                // no EPUB covers.
                domain.SetData("weeks", new[] { new DateTime(2024, 5, 6), new DateTime(2024, 6, 3), new DateTime(2024, 5, 13), new DateTime(2024, 7, 1), new DateTime(2024, 9, 2) });
                domain.DoCallBack(Download);
                meets = JsonConvert.DeserializeObject<MeetInfo[]>((string)domain.GetData("meets"));
            }
            finally
            {
                // Unloading in finally releases the domain even when the download or the
                // deserialisation fails.
                AppDomain.Unload(domain);
            }

            var meet = meets[0];
            // The first week's songs and lessons must match what ExtractorPages.Page2024 put into
            // its page.
            Assert.Equal(new[] { 11, 22, 33 }, new[] { meet.Song1, meet.Song2, meet.Song3 });
            ExtractorTests.AssertLessons(meet, new[] { "Починаємо розмову", "Підтримуємо інтерес", "Промова", null }, new[] { 3, 4, 5, 0 },
                new LessonType?[] { LessonType.FirstSpeak, LessonType.SecondSpeak, LessonType.Speak, null }, new[] { 10, 1, 3, 7, 0 });
            // June asks for the May–June issue; toc.xhtml is no page; July's issue is missing and September's is still loaded after it.
            Assert.Equal(new[] { true, true, false, false, true }, meets.Select(m => m.Loaded));
        }

        [Theory]
        [InlineData(@"{""files"":{""U"":{""EPUB"":[{""title"":""t"",""file"":{""url"":""https://h/mwb_U_202403.epub""}}]}}}", "https://h/mwb_U_202403.epub")]
        [InlineData(@"{""files"":{""U"":{""EPUB"":[{""file"":", null)]
        [InlineData(@"{""message"":""Not Found""}", null)]
        public void FindEpubUrlReadsTheFirstFileOrGivesNull(string json, string url)
        {
            // Valid JSON gives the address of the first EPUB entry; truncated JSON and JSON
            // without "files" both give null rather than throwing.
            Assert.Equal(url, WorksheetJsonConfigParser.FindEpubUrl(json));
        }
    }
}
