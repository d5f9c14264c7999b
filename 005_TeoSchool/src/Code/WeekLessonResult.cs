using TeoSchool.Code.Entity;

namespace TeoSchool.Code
{
    /// <summary>
    /// One counsel point in a student's results list: its name and the history entry in which
    /// the student took it, or null when the point is not done yet.
    /// </summary>
    public class WeekLessonResult
    {
        public WeekLessonResult(Student student, LessonHistory lessonHistory)
        {
            Student = student;
            LessonHistory = lessonHistory;
        }

        public Student Student { get; }

        public LessonHistory LessonHistory { get; }

        public string Name { get; set; }
    }
}
