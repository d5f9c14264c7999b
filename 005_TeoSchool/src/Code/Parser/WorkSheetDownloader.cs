/*
 * Downloads meeting worksheets as EPUB files and hands each page to an extractor, which fills the
 * stored meeting for that page's week. Download steps forward from a starting meeting, four
 * meetings at a time, and fetches once per calendar month. Each fetch finds a JSON config through
 * the language's URLs, takes the EPUB URL from it, saves the file to one path beside the
 * application and scans its OEBPS xhtml entries. A network error ends the run and a missing
 * worksheet only skips a step. Any other error is logged and ends the run.
 */
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using MelnoDex.Common;
using TeoSchool.Code.Entity;
using TeoSchool.Code.Extensions;
using TeoSchool.Code.Parser;

namespace TeoSchool.Code.Parser
{
	public class WorkSheetDownloader
	{
		private static readonly Regex UrlRegex = new Regex(@"""(https:[^""]+)""");
		private static readonly Regex EpubFileNameRegex = new Regex(@"OEBPS/(\d+).xhtml");
		private static readonly string TempFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "meet.epub");
		private readonly IJwLanguage language;
		private readonly CancellationToken cancellationToken;
		private const int MaxNextMonthDownload = 30;
		public const string SkillAboutSubjectPart = "Развивай";

		private WorkSheetDownloader(MeetInfo fromWeek, IJwLanguage language)
		{
			this.language = language;
			this.cancellationToken = cancellationToken;
			FromMeet = fromWeek;
		}

		private MeetInfo FromMeet { get; }

		public static Task DownloadAsync(MeetInfo fromMeet, IJwLanguage language, CancellationToken cancellationToken)
		{
			return Task.Factory.StartNew(() => Download(fromMeet, language), cancellationToken);
		}

		public static void DownloadOneMeet(MeetInfo meet, IJwLanguage language)
		{
			var parser = new WorkSheetDownloader(meet, language);
			parser.DownloadOneMonth();
		}
		
		private static void Download(MeetInfo fromMeet, IJwLanguage language)
		{
			// Months are compared by number only. So two steps that land in one month, such as
			// weeks starting on the 1st and the 29th, cause a single download.
			int lastMonth = -1;
			for (int i = 0; i < MaxNextMonthDownload; i++)
			{
				try
				{
					if (fromMeet.WeekFrom.Month != lastMonth && fromMeet.WeekFrom >= new DateTime(2018, 1, 1))
					{
						DownloadOneMeet(fromMeet, language);
						lastMonth = fromMeet.WeekFrom.Month;
					}
				}
				catch (WebException e)
				{
					if (i == 0) // ошибка в самой первой загрузке очередного месяца
						LogFile.Default.WriteException(e, "Download Worksheet (0)");
					break;
				}
				catch (MeetParserException e)
				{
					// A missing worksheet does not stop the loop. It is reported only for weeks
					// that began before today.
					if (fromMeet.WeekFrom < DateTime.Today)
						LogFile.Default.WriteErrorToTelegram(e, $"Worksheet is not found for {fromMeet} (lang={language.Code})");
				}
				catch (Exception e)
				{
					LogFile.Default.WriteException(e, $"Download worksheet for {fromMeet} (lang={language.Code})");
					LogFile.Default.WriteErrorToTelegram(e, $"Download worksheet for {fromMeet} (lang={language.Code})");
					break;
				}
				fromMeet = fromMeet.NextMeet.NextMeet.NextMeet.NextMeet;
			}
		}

		private void DownloadOneMonth()
		{
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
			using (var webClient = new WebClient { UseDefaultCredentials = true })
			{
				// A config with no EPUB URL ends this month quietly. A config that cannot be
				// fetched throws MeetParserException instead.
				var jsonConfig = WorksheetJsonConfigParser.FindEpubUrl(DownloadJsonConfig(webClient));
				if (jsonConfig == null)
					return;
				if (File.Exists(TempFilePath))
					File.Delete(TempFilePath);
				webClient.DownloadFile(jsonConfig, TempFilePath);
				ParseEpubFile();
			}
		}

		private string DownloadJsonConfig(WebClient webClient)
		{
			DateTime date = FromMeet.WeekFrom;
			// For later years an even month is looked up with the previous month's date, so a week
			// in April uses March's config. The date is passed as both ends of the range.
			if (date.Year >= 2021 && date.Month % 2 == 0)
				date = date.AddMonths(-1);
			var urls = language.GetMeetDownloadUrls(date, date);
			var jsonConfig = webClient.DownloadStringFirst(urls);
			if (jsonConfig == null)
				throw new MeetParserException("Json config not found for urls " + string.Join(", ", urls));
			return jsonConfig;
		}

		private void ParseEpubFile()
		{
			using (var zip = new ZipFile(TempFilePath))
			{
				foreach (ZipEntry entry in zip)
					CheckOneEntry(entry, zip);
			}
		}

		private void CheckOneEntry(ZipEntry entry, ZipFile zipFile)
		{
			if (!EpubFileNameRegex.Match(entry.Name).Success)
				return;
			CheckAndParseOneFile(zipFile.GetInputStream(entry));
		}

		private void CheckAndParseOneFile(Stream fileStream)
		{
			using (var sr = new StreamReader(fileStream))
			{
				var htmlCode = sr.ReadToEnd();
				var extractor = WorksheetExtractorFactory.CreateExtractor(FromMeet, htmlCode, language);
				if (extractor != null)
					ParseOneHtml(extractor);
			}
		}

		private void ParseOneHtml(WorksheetExtractor extractor)
		{
			if (!extractor.IsValid)
				return;
			// The extractor's own week, not FromMeet, picks the meeting to fill, so one EPUB can
			// fill every week it contains.
			var meet = MainSettings.FindMeetByDate(extractor.WeekFrom);
			extractor.FillMeetInfoData(meet);
		}
	}
}
