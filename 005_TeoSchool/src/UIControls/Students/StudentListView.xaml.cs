using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MelnoDex;
using TeoSchool.Code;
using TeoSchool.Code.Entity;

namespace TeoSchool.UIControls.Students
{
    /// <summary>
    /// Аргументы события выбора нового ученика
    /// </summary>
    public class StudentSelectEventArgs : EventArgs
    {
        /// <summary>
        /// Null when the selection is cleared, since SelectionChanged passes SelectedItem
        /// unchecked.
        /// </summary>
        public Student SelectedStudent { get; set; }

        public StudentSelectEventArgs(Student selectedStudent)
        {
            SelectedStudent = selectedStudent;
        }
    }

    /// <summary>
    /// Взаимодействие логики для StudentListView.xaml
    /// </summary>
    public partial class StudentListView : UserControl
    {
        #region Конструкторы

        /// <summary>
        /// Создает элемент управления списком студентов
        /// </summary>
        public StudentListView()
        {
            InitializeComponent();
            // Week columns are built once here, using CheckWeek as it stands at construction time;
            // later CheckWeek changes do not reach existing cell selectors.
            InitColumns();
        }


        public event EventHandler<StudentSelectEventArgs> DoubleClick;


        public event EventHandler<StudentSelectEventArgs> SelectionChanged;


        #endregion


        /// <summary>
        /// Дата, до которой проверяется занятие
        /// </summary>
        public DateTime CheckWeek
        {
            get => teoGraphStyleSelector.CheckWeek;
            set => teoGraphStyleSelector.CheckWeek = value;
        }


        /// <summary>
        /// Номер зала, для которого нужно отображать учеников
        /// </summary>
        public int CurrentRoomNumber { get; set; } = MainSettings.Current.SelectedRoom;


        /// <summary>
        /// Устанавливает или возвращает текущего активного студента,
        /// который выделен в общем списке и для которого отображется история заданий
        /// </summary>
        public Student CurrentStudent
        {
            get => currentStudent; set
            {
                currentStudent = value;
                // Recomputes the partner highlight map whenever the current student changes,
                // including when it is set to null (empty map).
                teoGraphStyleSelector.CollaboratorStudents = GetPartners();
            }
        }
        private Student currentStudent;


        /// <summary>
        /// Устанавливает или возвращает текущего активного студента,
        /// который выделен в общем списке и для которого отображется история заданий
        /// </summary>
        public Student SelectedStudent
        {
            get => (Student)lwStudents.SelectedItem; set
            {
                lwStudents.SelectedItem = value;
                // Keeps the selected row visible after it is set in code.
                lwStudents.ScrollIntoView(value);
            }
        }

        /// <summary>
        /// Отображать только студентов, которые могут проходить занятия
        /// </summary>
        public bool HideNotStudying { get; set; } = true;

        /// <summary>
        /// Правило для фильтрации студентов. Не показывать студентов, у которых есть данное правило.
        /// </summary>
        public StudyRules ExceptRule { get; set; }

        #region Заполнение списка студентов

        /// <summary>
        /// Правило для фильтрации студентов
        /// </summary>
        public RuleInfo RuleInfo { get; set; } = new RuleInfo();

        /// <summary>
        /// Создает и заполняет список учеников по текущим настройкам
        /// </summary>
        public void Init()
        {
            // A fresh BindingList is created on every call, so ResetItemsSource only refreshes the
            // list built by the last Init.
            BindingList<Student> resultListSource = new BindingList<Student>(MainSettings.AllCurrentStudents.Where(s =>
            {
                // The current student is excluded so they cannot be offered as their own partner.
                if (s == CurrentStudent)
                    return false;
                if (s.Deleted)   // Если студент удален, то не добавляем его
                    return false;

                if (HideNotStudying && s.NotStudying) // Если с ним нельзя заниматся, то не добавляем его, если указано фильтровать по ученикам
                    return false;

                // None disables this filter; any other flag excludes every student holding it.
                if (ExceptRule != StudyRules.None && s.HasRule(ExceptRule))
                    return false;

                // Отображаем студента, только если он относится к текущему залу (основному, второму или третьему)
                bool inCurrentRoom = s.HasRule(StudyRules.MainRoom) && CurrentRoomNumber == 0
                    || (s.Rules & StudyRules.SecondRoom) != 0 && CurrentRoomNumber == 1
                    || (s.Rules & StudyRules.ThirdRoom) != 0 && CurrentRoomNumber == 2;
                // Each room number maps to exactly one room flag; a CurrentRoomNumber outside 0–2
                // shows nobody.
                if (!inCurrentRoom)
                    return false;

                // Проверяем, совпадают ли для студента правила фильтрации
                if ((s.Rules & RuleInfo.Rules) == 0)
                    return false;
                // Gender must match exactly, in addition to sharing at least one flag with
                // RuleInfo.Rules.
                if (s.IsMale != RuleInfo.IsMale)
                    return false;

                // Если на неделе проверки студент на паузе, то не отображаем его
                if (s.PauseTill == null || CheckWeek >= s.PauseTill)
                    return true;

                // Shown only when there is no pause, or when the check week is on or after the
                // pause end date.
                return false;
            }).OrderBy(s => s.FullName).ToList());
            lwStudents.ItemsSource = resultListSource;
        }

        /// <summary>
        /// Обновляет список студентов
        /// </summary>
        public void ResetItemsSource()
        {
            ((BindingList<Student>)lwStudents.ItemsSource).ResetBindings();
        }

        /// <summary>
        /// Возвращает список учеников с которыми можно заниматься.
        /// Ключ - ученик, значение - дата, когда назначено задание
        /// </summary>
        private Dictionary<Student, DateTime> GetPartners()
        {
            // No history means no partners; an empty map is returned rather than null.
            if (CurrentStudent?.LessonHistory == null || CurrentStudent.LessonHistory.Count == 0)
                return new Dictionary<Student, DateTime>();

            Dictionary<Student, DateTime> result = new Dictionary<Student, DateTime>();
            foreach (LessonHistory history in CurrentStudent.LessonHistory)
            {
                if (history.Partner == null)   // Если для ученика это задание не назначается
                    continue;
                // Если напарника нет в результирующем списке - добавляем его
                if (!result.ContainsKey(history.Partner))
                        result.Add(history.Partner, history.WeekFrom);
                // Если задание для студента выполнялось позже, обновляем дату последнего напарника
                else if (result[history.Partner] < history.WeekFrom)
                    result[history.Partner] = history.WeekFrom;
            }

            // Each partner appears once, keyed with the latest week they were paired with the
            // current student.
            return result;
        }


        private void InitColumns()
        {
            // Columns run from two weeks back to five months ahead, one per week.
            DateTime weekStart = DateTime.Today.AddDays(-14);
            for (DateTime week = weekStart; week <= DateTime.Today.AddMonths(5); week = week.AddDays(7))
            {
                // Moving the loop variable to a Monday makes the next +7 days step from that
                // Monday, keeping every column aligned to a week start.
                week = DateUtils.FindNearestMonday(week);
                GridViewColumn gridViewColumn = new GridViewColumn
                {
                    Header = week.ToString("dd.MM\nyy"),
                    CellTemplateSelector = new LessonHistoryTemplateSelector
                    {
                        WeekFromDate = week,
                        CheckWeek = CheckWeek
                    }
                };
                gridView.Columns.Add(gridViewColumn);
            }
        }

        #endregion

        #region События

        /// <summary>Дважды щелкнули по записи</summary>
        private void LwStudents_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Ignores double clicks that land outside any row while nothing is selected.
            if (lwStudents.SelectedItem == null)
                return;

            DoubleClick?.Invoke(this, new StudentSelectEventArgs((Student)lwStudents.SelectedItem));
        }

        /// <summary>Изменилось колесо прокрутки при наведении на сообщение в списке студентов</summary>
        private void LwLessons_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Forwards the wheel to the outer ScrollViewer at half speed so the inner ListView
            // does not consume the scroll.
            swStudents.ScrollToVerticalOffset(swStudents.VerticalOffset - e.Delta / 2d);
        }


        /// <summary>
        /// Был выбран новый текущий студент
        /// </summary>
        private void lwStudents_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectionChanged?.Invoke(this, new StudentSelectEventArgs((Student)lwStudents.SelectedItem));
        }

        #endregion
    }
}
