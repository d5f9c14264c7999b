/*
 * Builds one display row for a student on a given meeting. Weight counts how many parts the
 * student holds on that meeting, and LessonOnCurrentMeet lists those parts separated by commas.
 */
using System.Collections.Generic;
using System.Linq;
using TeoSchool.Code.Entity;

namespace TeoSchool.Windows.OurMinistry;

class BrotherDisplayInfo
{
    public Student Student { get; set; }
    public string FullName { get; set; }
    public string LessonOnCurrentMeet { get; }
    /// <summary>
    /// Rows made by the parameterless constructor keep int.MaxValue; rows made for a student start
    /// at 0.
    /// </summary>
    public int Weight { get; set; } = int.MaxValue;

    public BrotherDisplayInfo()
    {

    }

    public BrotherDisplayInfo(Student student, MeetInfo currentMeet)
    {
        Student = student;
        FullName = student.FullName;
        Weight = 0;
        // A student in neither array keeps Weight 0 and a null lesson text.
        if (currentMeet.BrotherIds?.Contains(student.Id) != true &&
            currentMeet.Room1StudentIds?.Contains(student.Id) != true)
            return;

        List<string> list = new();

        if (currentMeet.BrotherIds != null)
            for (int i = 0; i < currentMeet.BrotherIds.Length; i++)
                if (currentMeet.BrotherIds[i] == student.Id)
                    list.Add(((StudentNumber)i).GetBrotherLessonDisplayName());

        if (currentMeet.Room1StudentIds != null)
            for (int i = 0; i < currentMeet.Room1StudentIds.Length; i++)
                if (currentMeet.Room1StudentIds![i] == student.Id)
                    list.Add(currentMeet.GetLessonType((LessonNumber)(i+1))
                        ?.GetDisplayName());

        Weight = list.Count;


        LessonOnCurrentMeet = string.Join(",", list);
    }
}
