/*
 * Holds one parsed meeting lesson and classifies it into a LessonType by searching its type text
 * or subject for resource text fragments. Extractors fill the plain properties. Type is recomputed
 * on every read, so it follows later changes to Minutes, TypeString or Subject.
 * MeetParserException marks a failure to fetch or parse worksheet data, and the downloader handles
 * it apart from other errors.
 */
using System;
using TeoSchool.Code.Entity;
using TeoSchool.Code.Parser;
using TeoSchool.Properties;

namespace TeoSchool.Code.Parser
{
	/// <summary>
	/// Один урок нашего служения
	/// </summary>
	public class MeetLesson
	{
		public LessonNumber Number { get; set; }
		public string Subject { get; set; }
		public int Minutes { get; set; }
		public int LessonSkill { get; set; }
		public string Material { get; set; }
		public string TypeString { get; set; }
	
		public LessonType? Type
		{
			get
			{
				// Zero minutes means the lesson is absent, so it gets no type even when text is
				// present. Lessons padded in empty by an extractor end up here.
				if (Minutes == 0)
					return null;
				return ParseTypeFromName(TypeString ?? Subject);
			}
		}
		
		/// <summary>
		/// Checks run in a fixed order and the first hit wins: numbered video forms first, then any
		/// video mention, then plain lesson names, then speech texts.
		/// </summary>
		private LessonType? ParseTypeFromName(string name)
		{
			if (string.IsNullOrWhiteSpace(name))
				return null;
			if (name.Contains(MeetResources.FirstLessonVideo) ||
				name.Contains(MeetResources.FirstLessonVideo2) ||
				name.Contains(MeetResources.FirstLessonVideo3) ||
				name.Contains(MeetResources.FirstLessonVideo4))
				return LessonType.FirstSpeakVideo;

			if (name.Contains(MeetResources.SecondLessonVideo) ||
				name.Contains(MeetResources.SecondLessonVideo2) ||
				name.Contains(MeetResources.SecondLessonVideo3))
				return LessonType.SecondSpeakVideo;

			if (name.Contains(MeetResources.ThirdLessonVideo) ||
				name.Contains(MeetResources.ThirdLessonVideo2) ||
				name.Contains(MeetResources.ThirdLessonVideo3))
				return LessonType.ThirdSpeakVideo;

			if (name.Contains(MeetResources.FourthLessonVideo) ||
				name.Contains(MeetResources.FourthLessonVideo2) ||
				name.Contains(MeetResources.FourthLessonVideo3))
				return LessonType.FourthSpeakVideo;

			if (name.Contains(MeetResources.BibleLessonVideo) ||
				name.IndexOf(MeetResources.BibleLessonVideo2, StringComparison.OrdinalIgnoreCase) != -1 ||
				name.Contains(MeetResources.BibleLessonVideo3))
				return LessonType.BibleStudyVideo;

			if (name.IndexOf(MeetResources.Video, StringComparison.OrdinalIgnoreCase) != -1)
				return LessonType.FirstSpeakVideo;

			if (name.Contains(MeetResources.FirstLesson) ||
			    name.Contains(MeetResources.FirstLesson2024))
				return LessonType.FirstSpeak;

			if (name.Contains(MeetResources.SecondLesson) ||
			    name.Contains(MeetResources.SecondLesson2024))
				return LessonType.SecondSpeak;

			if (name.Contains(MeetResources.ThirdLesson))
				return LessonType.ThirdSpeak;

			if (name.Contains(MeetResources.FourthLesson))
				return LessonType.FourthSpeak;

			if (name.Contains(MeetResources.BibleLearningLesson) ||
			    name.Contains(MeetResources.BibleLearning2024))
				return LessonType.BibleStudy;

			if (name.IndexOf(MeetResources.SpeechLesson, StringComparison.OrdinalIgnoreCase) != -1)
				return LessonType.Speak;
			
			if (name.Contains("Развивай"))
				return LessonType.Speak;

			// If TypeString matched nothing, the search repeats once on Subject. On that pass name
			// equals Subject, so the recursion stops and Other is returned.
			if (name != Subject)
				return ParseTypeFromName(Subject);

			return LessonType.Other;
		}
	}

	/// <summary>
	/// Возникла ошибка при получении данных из сети или разборе json
	/// </summary>
	public class MeetParserException : Exception
	{
		public MeetParserException()
		{
		}

		public MeetParserException(string message) : base(message)
		{
		}

		public MeetParserException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
