/*
 * Maps student-number roles to Russian display captions for brother-lesson slots. It also defines
 * two plain data holders: a comment tied to a week's start date, and a simplified weekly meeting
 * record with its material, a skip flag and three lesson strings.
 */
using System;

namespace TeoSchool.Code.Entity
{
	internal static class StudentNumberExtensions
	{
		public static string GetBrotherLessonDisplayName(this StudentNumber studentNumber)
		{
			switch (studentNumber)
			{
				case StudentNumber.Chairman:
					return "Председатель";
				case StudentNumber.Chairman2:
					return "Председатель 2";
				case StudentNumber.BibleStudyTeller:
					return "Изучение Библии в собрании";
				case StudentNumber.MainSpeechTeller:
					return "Сокровища из Слова Бога";
				case StudentNumber.PearlsTeller:
					return "Жемчужины";
				// Both prayer slots share one caption, so two assignments can show the same label.
				case StudentNumber.Prayer:
				case StudentNumber.Prayer2:
					return "Молитва";
				case StudentNumber.BibleReader:
					return "Чтец (из. Библии)";
				case StudentNumber.Speech1:
					return "Христианская жизнь №1";
				case StudentNumber.Speech2:
					return "Христианская жизнь №2";
				// Roles without a caption fall back to the enum member name.
				default:
					return studentNumber.ToString();
			}
		}
	}

	public struct WeekComment
	{
		public DateTime WeekFrom;
		public string Comments;

		public WeekComment(DateTime weekFrom, string comments)
		{
			WeekFrom = weekFrom;
			Comments = comments;
		}
	}

	public class SimpleMeetInfo
	{
		public DateTime WeekFrom { get; set; }
		public string Material { get; set; }
		public bool SkipWeek { get; set; }

		public string Lesson1 { get; set; }
		public string Lesson2 { get; set; }
		public string Lesson3 { get; set; }
	}
}
