using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TeoSchool.Code.Entity;

namespace TeoSchool.Code
{
    /// <summary>
    /// Picks the cell of one week column in a student list: the student's own lesson that week,
    /// or "П" when the student is someone's partner that week, or nothing. The cell's
    /// LessonHistory is put in the cell presenter's Tag, which the App templates bind to.
    /// </summary>
    public class LessonHistoryTemplateSelector : DataTemplateSelector
    {
        public DateTime WeekFromDate { get; set; }

        /// <summary>
        /// The week being assigned; its column is shown in bold.
        /// </summary>
        public DateTime CheckWeek { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is not Student student) return null;

            var history = student.GetLessonHistory(WeekFromDate);
            var key = "LessonHistoryCell";
            if (history == null)
            {
                history = MainSettings.AllCurrentStudents.Select(s => s.GetLessonHistory(WeekFromDate))
                    .FirstOrDefault(h => h != null && h.Partner == student);
                key = "LessonHistoryPartnerCell";
            }

            if (history == null) return null;

            ((FrameworkElement)container).Tag = history;
            TextElement.SetFontWeight(container, WeekFromDate.Date == CheckWeek.Date ? FontWeights.Bold : FontWeights.Normal);
            return (DataTemplate)Application.Current.FindResource(key);
        }
    }
}
