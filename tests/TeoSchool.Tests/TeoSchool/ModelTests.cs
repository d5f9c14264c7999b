/*
 * Exercises the week rules on MeetInfo and the helpers around it: when a week counts as valid, the
 * chairman filling related parts, the running meeting clock, ordering students by days without a
 * lesson, copying assignments as text, and clearing later lessons. Tests that touch
 * MainSettings.Current run inside TempData.Run, so each starts from an empty data folder in its
 * own AppDomain. Week is Monday 4 March 2024.
 */
namespace TeoSchool.Tests
{
    using System;
    using System.Linq;
    using global::TeoSchool.Code;
    using global::TeoSchool.Code.Entity;
    using Xunit;

    /// <summary>
    /// The week rules the screens rely on, run on MeetInfo and the helpers the screens call.
    /// </summary>
    public class ModelTests
    {
        private static readonly DateTime Week = new DateTime(2024, 3, 4);

        /// <summary>
        /// Slot 0 holds the reading and slots 1 to 3 hold the lessons. Only a 0 in slot 2, the
        /// SecondSpeakVideo part, keeps the week valid, and a three-entry array leaves lesson 3
        /// without a student.
        /// </summary>
        [Theory]
        [InlineData(new[] { 5, 6, 7, 8 }, true)]
        [InlineData(new[] { 5, 0, 7, 8 }, false)]
        [InlineData(new[] { 5, 6, 0, 8 }, true)]
        [InlineData(new[] { 0, 6, 7, 8 }, false)]
        [InlineData(new[] { 5, 6, 7 }, false)]
        public void WeekIsValidWhenEveryPartButAVideoHasAStudent(int[] room1StudentIds, bool valid)
        {
            var meet = new MeetInfo
            {
                WeekFrom = Week,
                Lesson1Type = LessonType.FirstSpeak,
                Lesson2Type = LessonType.SecondSpeakVideo,
                Lesson3Type = LessonType.BibleStudy,
                Room1StudentIds = room1StudentIds,
            };

            Assert.Equal(valid, meet.IsValidWeek);
        }

        [Fact]
        public void ChairmanAlsoTakesTheEmptyRelatedParts()
        {
            TempData.Run(new Action(() =>
            {
                var chairman = new Student(true) { FullName = "Петров Петр", IsMale = true };
                MainSettings.Current.Students.Add(chairman.Id, chairman);
                var prayer = new Student(true) { FullName = "Сидоров Сергей", IsMale = true };
                MainSettings.Current.Students.Add(prayer.Id, prayer);
                // FindMeetByDate creates the week in the empty settings. Lesson 1 is made a Speak
                // part, which the asserts expect the chairman to take.
                var meet = MainSettings.FindMeetByDate(Week);
                meet.Lesson1Type = LessonType.Speak;
                meet.Lesson1Subject = "Развивай навыки";

                meet.SetBrother(StudentNumber.Prayer, prayer);
                // The chairman is set after the prayer, so the prayer slot, already filled, tests
                // that the chairman takes only the empty parts.
                meet.SetBrother(StudentNumber.Chairman, chairman);

                Assert.Same(chairman, meet.ChairmanBrother);
                Assert.Same(chairman, meet.Chairman2Brother);
                Assert.Same(prayer, meet.PrayerBrother);
                // The Speak lesson is expected in the main room's SkillsFirst slot.
                Assert.Same(chairman, meet.MainRoom.GetStudent(LessonNumber.SkillsFirst));
            }));
        }

        [Fact]
        public void TimeCalculatorKeepsARunningClock()
        {
            // The clock starts at 18:30. Next(0) gives 18:30 and Next(5) gives 18:35, so the
            // minutes are added before the time is read.
            var clock = new MeetTimeCalculator(new TimeSpan(18, 30, 0));

            Assert.Equal("18:30", clock.Next(0));
            Assert.Equal("18:35", clock.Next(5));
            Assert.Equal("18:39", clock.Next(3, 1));
            Assert.Equal("18:39", clock.Next(0, 1));
            // FromStart(90) counts from 18:30 and gives 20:00 without moving the running clock;
            // the next Next(5) then continues from 18:39 to 18:44.
            Assert.Equal("20:00", clock.FromStart(90));
            Assert.Equal("18:44", clock.Next(5));
            // The clock wraps past midnight: 23:50 plus 20 minutes reads "0:10", with no padding
            // on the hour.
            Assert.Equal("0:10", new MeetTimeCalculator(new TimeSpan(23, 50, 0)).Next(20));
        }

        [Fact]
        public void StudentWaitingLongestComesFirstAndOneJustPickedLast()
        {
            // The auto-assign and the lesson dialog order students this way; a pick stamps LastUpdate.
            var never = new Student { FullName = "Новый" };
            // A LastUpdate of now marks a fresh pick, which NoLessonDays ranks after a student
            // last given a lesson 30 days ago and after one with no history at all.
            var picked = new Student { FullName = "Выбран", LastUpdate = DateTime.UtcNow };
            var lastMonth = new Student { FullName = "Месяц назад" };
            lastMonth.LessonHistory.Add(new LessonHistory { WeekFrom = DateTime.Today.AddDays(-30) });

            // The input is in reverse order, so only the sort key can produce the expected order.
            Assert.Equal(new[] { never, lastMonth, picked }, new[] { picked, lastMonth, never }.OrderBy(s => s.NoLessonDays));
        }

        [Fact]
        public void WeekAssignmentsAreCopiedAndPastedAsText()
        {
            var source = new MeetInfo { Room1StudentIds = new[] { 1, 2, 3, 4 }, Room2StudentIds = new[] { 7 } };
            // Serialize writes four lines, each ending in CRLF, with ids joined by commas; the
            // null lists give empty lines.
            var text = new MeetInfoStringTransformer(source).Serialize();
            Assert.Equal("\r\n1,2,3,4\r\n7\r\n\r\n", text);

            var target = new MeetInfo { BrotherIds = new[] { 9 }, Room1StudentIds = new[] { 0, 0, 0, 0, 5 } };
            // An empty line leaves its list as it was, so BrotherIds stays {9} and Room3StudentIds
            // stays null. The line "1,2,3,4" replaces only the first four ids, so the fifth id, 5,
            // survives.
            new MeetInfoStringTransformer(target).Deserialize(text);

            Assert.Equal(new[] { 9 }, target.BrotherIds);
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, target.Room1StudentIds);
            Assert.Equal(new[] { 7 }, target.Room2StudentIds);
            Assert.Null(target.Room3StudentIds);

            // Reset zeroes the lists but keeps their length: one brother slot and five room 1
            // slots.
            new MeetInfoStringTransformer(target).Reset();
            Assert.Equal(new[] { 0 }, target.BrotherIds);
            Assert.Equal(new int[5], target.Room1StudentIds);
        }

        [Fact]
        public void ClearNextLessonsEmptiesThisAndTheFollowingFilledWeeks()
        {
            TempData.Run(new Action(() =>
            {
                var student = new Student(true) { FullName = "Иванов Иван" };
                MainSettings.Current.Students.Add(student.Id, student);
                // The week before the current one is filled and must be left as it is.
                var before = MainSettings.FindMeetByDate(Week.AddDays(-7));
                before.Room1StudentIds = new[] { student.Id };
                var current = MainSettings.FindMeetByDate(Week);
                // Only the current week is marked loaded; the asserts show the clearing begins at
                // this week and runs forward.
                current.Loaded = true;
                current.Room1StudentIds = new[] { 0, student.Id };
                var next = MainSettings.FindMeetByDate(Week.AddDays(7));
                next.Room2StudentIds = new[] { student.Id };
                // An empty week stops the clearing, so the week after it keeps its students.
                var later = MainSettings.FindMeetByDate(Week.AddDays(21));
                later.Room1StudentIds = new[] { student.Id };
                // Each of the four weeks gets one history entry, so the history that remains shows
                // which weeks were cleared.
                foreach (var week in new[] { -7, 0, 7, 21 })
                {
                    student.AddHistory(Week.AddDays(week), RoomNumber.FirstRoom, LessonNumber.FirstBibleReading);
                }

                // Afterwards only the entry for the week before is expected in the history.
                new LessonHelper(current).ClearNextLessons();

                Assert.Equal(new[] { student.Id }, before.Room1StudentIds);
                Assert.Equal(new[] { 0, 0 }, current.Room1StudentIds);
                Assert.Equal(new[] { 0 }, next.Room2StudentIds);
                Assert.Equal(new[] { student.Id }, later.Room1StudentIds);
                Assert.Equal(new[] { Week.AddDays(-7) }, student.LessonHistory.Select(h => h.WeekFrom));
            }));
        }
    }
}
