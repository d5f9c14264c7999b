/*
 * Clears lesson assignments from a given meet onward. It first empties the student slots of that
 * meet and each following one, then removes every student's history entries dated in or after its
 * week.
 */
namespace TeoSchool.Code
{
    using System;
    using TeoSchool.Code.Entity;
    using TeoSchool.Annotations;

    public class LessonHelper
    {
        private MeetInfo currentMeet;

        public LessonHelper([NotNull] MeetInfo currentMeet)
        {
            this.currentMeet = currentMeet ?? throw new ArgumentNullException(nameof(currentMeet));
        }

        public void ClearNextLessons()
        {
            ClearMeetStudentIds();
            ClearStudentLessonHistory();
        }

        private void ClearMeetStudentIds()
        {
            var currentMeet = this.currentMeet;

            // Follows NextMeet and stops at the first meet that has neither filled lessons nor the
            // Loaded flag.
            while (currentMeet.HasAnyFilledLessons ||
                   currentMeet.Loaded)
            {
                currentMeet.ClearStudentLessons();

                currentMeet = currentMeet.NextMeet;
            }
        }

        private void ClearStudentLessonHistory()
        {
            foreach (var student in MainSettings.Current.Students.Values)
            {
                student.LessonHistory.RemoveAll(h => h.WeekFrom.Date >= currentMeet.WeekFrom.Date);
            }
        }
    }
}
