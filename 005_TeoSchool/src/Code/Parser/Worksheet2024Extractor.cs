/*
 * Reads a worksheet page in the newer layout through a parsed HTML document; only the title date
 * still uses regexes. Headers groups the page's h3 and h2 nodes, and the code indexes these groups
 * by position. The first group gives the material and the opening song, the second holds the Bible
 * reading at its third node, the third lists the ministry lessons, and the last gives the closing
 * songs and the Christian living talks. The document and the grouping are both built on first use
 * and then reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MelnoDex;
using MelnoDex.Common;
using HtmlAgilityPack;
using TeoSchool.Annotations;
using TeoSchool.Code.Entity;
using TeoSchool.Code.Extensions;
using TeoSchool.Code.Parser;
using TeoSchool.Properties;

namespace TeoSchool.Code.Parser
{
	public class Worksheet2024Extractor : WorksheetExtractor
	{
		private TeoHtmlDocument htmlDocument;
		private List<NodeGroup> headers;

		private TeoHtmlDocument HtmlDocument => htmlDocument ?? (htmlDocument = new TeoHtmlDocument(Html));

		private List<NodeGroup> Headers => headers ?? (headers = HtmlDocument.SelectNodesAndGroupBy("h3", "h2"));

		public Worksheet2024Extractor([NotNull] string html, int currentMeetYear, IJwLanguage language) : base(html, currentMeetYear, language)
		{
		}

		public override string TreasuresSubject => Regexs.ClearTaskNumber(HtmlDocument.SelectNodes("//h3")[1].InnerText);

		public override string Material => Headers.First().Name;

		public override DateTime? FindWeekFrom()
		{
			var titleMatch = Regexs.MeetTitleHtml.Match(Html);
			if (!titleMatch.Success)
				titleMatch = Regexs.MeetTitle2Html.Match(Html);
			if (!titleMatch.Success)
				return null;
			var weekDateParser = new MeetWeekDateParser(CurrentCulture, CurrentMeetYear);
			var date = weekDateParser.GetDate(titleMatch.Groups[1].Value, titleMatch.Groups[2].Value);
			return date.Date;
		}

		protected override int[] ExtractSongs()
		{
			// The first and second songs are the numbers in the first strong of the first and last
			// groups' first nodes. The third comes from the last node's link, or else its last
			// strong. A missing number gives 0.
			var valValue1 = Headers.First().First().SelectSingleNode(".//strong").InnerText.ExtractNumberFromString().GetValueOrDefault();
			var lastHeaderGroup = Headers.Last();
			var valValue4 = lastHeaderGroup.First().SelectSingleNode(".//strong").InnerText.ExtractNumberFromString().GetValueOrDefault();
			var lastH2Node = lastHeaderGroup.Last();
			var valValue5 = (lastH2Node.SelectSingleNode(".//a")?.InnerText ?? lastH2Node.SelectNodes(".//strong")?.LastOrDefault()?.InnerText).ExtractNumberFromString().GetValueOrDefault();
			// When the last node contains the text before the first '{' of CongressSongPrefix, the
			// meeting year replaces the third song number.
			if (lastHeaderGroup.Last().InnerText.Contains(MeetResources.CongressSongPrefix.Split('{')[0]))
				valValue5 = CurrentMeetYear;
			return new[] {valValue1, valValue4, valValue5};
		}

		protected override List<MeetLesson> ExtractLessons()
		{
			var result = new List<MeetLesson>(5);
			// The reading is in the first div after the second group's third node. Its first link
			// is the material and its second link carries the skill number.
			var bibleLessonTable = Headers[1][2].FindNext("div").SelectNodes(".//a");
			BibleReadMaterial = bibleLessonTable[0].InnerText.Trim();
			result.Add(new MeetLesson() { Number = LessonNumber.FirstBibleReading, 
				LessonSkill = ExtractLessonSkill(bibleLessonTable[1].InnerHtml).GetValueOrDefault(), });
			
			foreach (var h3Node in Headers[2])
			{
				var divNodeNext = h3Node.FindNext("div");
				var divNodeNextNodes = divNodeNext.SelectNodes(".//a");
				var lesson = new MeetLesson() { 
					Number = (LessonNumber) result.Count + 1, 
					Minutes = Regexs.ExtractMinutes(divNodeNext.SelectSingleNode(".//p").FirstChild.InnerText),
					Subject = Regexs.ClearTaskNumber(h3Node.InnerText.Trim()),
					Material = Regexs.ClearMinutes(divNodeNext.InnerText),
					LessonSkill = ExtractLessonSkill(divNodeNextNodes[divNodeNextNodes.Count - 1].InnerHtml).GetValueOrDefault()};
				result.Add(lesson);
			}

			// Pads the list to five entries, the reading plus four lessons, using empty lessons
			// whose zero Minutes give a null Type. With three lessons, 4 entries exist and one
			// blank is added.
			for (var i = result.Count; i <= 4; i++)
				result.Add(new MeetLesson());
			return result;
		}

		protected override List<ChristianLivingSpeech> ExtractChristianLivingSpeeches()
		{
			var h2Speeches = Headers.Last().Where(h => Regex.IsMatch(h.InnerText, @"\d+[\.].*")).ToList();
			if (h2Speeches.Count == 0)
			{
				IsValid = false;
				return new List<ChristianLivingSpeech>();
			}
			// With a single talk header, numbered strong nodes from the whole page are added in
			// front as their enclosing divs. The numbers tried are those that follow the lessons,
			// and any node whose text equals that header is skipped.
			if (h2Speeches.Count < 2)
			{
				var readingBibleName = h2Speeches.Last().InnerText.Trim();
				h2Speeches.InsertRange(0, FindAdditionalHeaders().Where(node => node.InnerText.Trim() != readingBibleName).Select(node => node.FindParent("div")));
			}
			var bigNumberOfCSpeeches = new List<ChristianLivingSpeech>();
			// Every header except the last becomes a talk. Minutes and material come from the
			// following div, and the material is passed through TruncateText(100).
			foreach (var h2Node in h2Speeches.Take(h2Speeches.Count - 1))
			{
				var nextDiv = h2Node.FindNext("div");
				bigNumberOfCSpeeches.Add(new ChristianLivingSpeech(
					Regexs.ExtractMinutes(nextDiv.InnerText),
					Regexs.ClearTaskNumber(h2Node.InnerText.Trim()), 
					Regexs.ClearMinutes(nextDiv.InnerText).TruncateText(100)));
			}
			return bigNumberOfCSpeeches;
		}
		
		private IEnumerable<HtmlNode> FindAdditionalHeaders()
		{
			// With three valid lessons this gives 2 + 3 + 1 = 6, so strong nodes starting with
			// "6." or "7." are returned.
			var lastLessonNumber = 2 + ValidLessons.Count() + 1;
			var h3Tasks = HtmlDocument.SelectNodes("//strong").Where(h => Regex.IsMatch(h.InnerText, @"\d+[\.].*"));
			if (h3Tasks == null)
				yield break;
			foreach (var h3Node in h3Tasks)
			{
				if (h3Node.InnerText.StartsWith($"{lastLessonNumber}.") ||
				    h3Node.InnerText.StartsWith($"{lastLessonNumber + 1}."))
					yield return h3Node;
			}
		}
	}
}
