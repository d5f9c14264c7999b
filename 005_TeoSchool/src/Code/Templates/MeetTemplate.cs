using System.Collections.Generic;
using TeoSchool.Code.Entity;

namespace TeoSchool.Code.Templates
{
    /// <summary>
    /// The layout of a room's assignment slips and who may take its lessons. Stored in
    /// templates.config.
    /// </summary>
    public class MeetTemplate
    {
        public string Name { get; set; }

        public bool HideWhatsKnown { get; set; }
        public bool HideLessonSummary { get; set; }
        public bool ShowLastComments { get; set; }
        public bool HideNoteThoughts { get; set; }
        public bool HideNextWeek { get; set; }
        public bool ShowAdditionalInfoLine { get; set; }

        public double TimeWidth { get; set; }

        /// <summary>
        /// Widths of the slip's panels; zero or less hides a panel.
        /// </summary>
        public float Panel1Width { get; set; }
        public float Panel2Width { get; set; }
        public float Panel3Width { get; set; }
        public float Panel4Width { get; set; }

        public double AdditionalInfoLineWidth { get; set; }

        /// <summary>
        /// Who may take a lesson that has no rule of its own.
        /// </summary>
        public TemplateRules LessonRules { get; set; }

        /// <summary>
        /// The rule chosen per lesson, indexed by LessonNumber.
        /// </summary>
        public List<TemplateRules> LessonsRules { get; set; } = new List<TemplateRules>();

        public static MeetTemplate CreateDefaultTemplate(int number)
        {
            return new MeetTemplate
            {
                Name = "Шаблон #" + number,
                TimeWidth = 50,
                Panel1Width = 150,
                Panel2Width = 150,
                Panel3Width = 150,
                Panel4Width = 150,
                LessonRules = TemplateRules.BrothersAndSisters,
            };
        }

        public TemplateRules GetLessonRules(LessonNumber lessonNumber) =>
            (int)lessonNumber < LessonsRules.Count ? LessonsRules[(int)lessonNumber] : LessonRules;

        /// <summary>
        /// Lessons before this one that have no rule yet take the template's rule.
        /// </summary>
        public void SetLessonRules(int lessonNumber, TemplateRules rules)
        {
            while (LessonsRules.Count <= lessonNumber)
            {
                LessonsRules.Add(LessonRules);
            }

            LessonsRules[lessonNumber] = rules;
        }
    }
}
