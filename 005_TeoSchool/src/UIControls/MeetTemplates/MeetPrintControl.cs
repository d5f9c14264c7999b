using MelnoDex;

using System;
using System.Globalization;
using System.IO;

using TeoSchool.Code;
using TeoSchool.Code.Entity;

namespace TeoSchool.UIControls.MeetTemplates
{
    /// <summary>
    /// Взаимодействие логики для MeetPrintControl.xaml
    /// </summary>
    public partial class MeetPrintControl : IPrintableControl
    {
        #region Конструкторы

        /// <summary>
        /// Конструктор для загрузки визуального интерфейса
        /// </summary>
        public MeetPrintControl()
        {
            // Находим встречу, начинающуюся ближайшим понедельником
            meetInfo = MainSettings.FindMeetByDate(DateUtils.FindNearestMonday(DateTime.Today));
            // The default constructor looks up the meet for the nearest Monday to today; the
            // lookup result is stored as is, so FillMeetValues reads Meet without a null check.
            InitializeComponent();
            FillMeetValues();
        }

        /// <summary>Создает и заполняет элементами страницу для печати для указанной встречи</summary>
        /// <param name="meetInfo">Встреча, которую нужно напечатать</param>
        public MeetPrintControl(MeetInfo meetInfo)
        {
            // A null meet is rejected here because FillMeetValues and printing dereference Meet
            // unconditionally.
            this.meetInfo = meetInfo ?? throw new ArgumentNullException(nameof(meetInfo));
            InitializeComponent();
            FillMeetValues();
        }

        #endregion

        public MeetInfo Meet => meetInfo;
        private readonly MeetInfo meetInfo;

        /// <summary>Выполняет необходимые подготовительные операции перед печатью</summary>
        public void PrepareForPrint() { }

        #region Печать

        /// <summary>Печатает набор страниц на принтере. Метод используется для печати всего набора ШТС одновременно</summary>
        /// <returns>Успешно ли была выполнена операция печати</returns>
        public bool PrintMultiplePages()
        {
            // Printing to the printer still writes a JPEG copy into the Print folder first; see
            // the shared overload.
            return PrintMultiplePages(false);
        }

        /// <summary>Копирует набор страниц в файл изображения. Метод используется для копирования всего набора ШТС одновременно в файл</summary>
        /// <returns>Успешно ли была выполнена операция печати</returns>
        public bool PrintToImageFile()
        {
            // Image mode produces only the JPEG file and skips sending the job to the printer.
            return PrintMultiplePages(true);
        }

        /// <summary>Печатает набор страниц на принтере</summary>
        /// <param name="printToImage">Указывает, печатать ли непосредственно на принтере или создать файл для печати</param>
        /// <returns>Успешно ли была выполнена операция печати</returns>
        private bool PrintMultiplePages(bool printToImage)
        {
            // Fixed day.month.year format keeps the job and file name independent of the current
            // culture's date pattern.
            string weekFrom = Meet.WeekFrom.ToString("dd.MM.yyyy");
            string printDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Print");
            // CreateDirectory does nothing if the folder already exists, so this is safe to repeat
            // on every print.
            Directory.CreateDirectory(printDirectory);

            // The "hh" pattern is a 12-hour clock, so two prints at 09:00 and 21:00 on the same
            // day give the same prefix. CurrentRoom is zero-based and shown one-based, e.g. room 0
            // prints as RoomNumber 1.
            string printJobName = string.Format(CultureInfo.CurrentUICulture, "{2:yyyyMMddhhmmss}. ШТС от {0}, Класс № {1}",
                weekFrom, (RoomNumber)((int)MainSettings.CurrentRoom + 1), DateTime.Now);
            // Создаем изображения
            PrinterSettings.Instance.PrintAsPicture(this, Path.Combine(printDirectory, printJobName + ".jpg"), printToImage);
            // The image is always written; the printer job is sent only when not printing to an
            // image.
            if (!printToImage) PrinterSettings.Instance.PrintControl(this, printJobName);

            // Always reports success; failures inside the printer helpers surface only as
            // exceptions.
            return true;
        }

        #endregion

        #region Заполнение встречи

        /// <summary>
        /// Target height in device-independent units that UpdateLessonHeights stretches the page
        /// to.
        /// </summary>
        private const double PageA4Height = 1090;   // Высота страницы формата А4

        /// <summary>Заполняет значения для элементов встречи</summary>
        private void FillMeetValues()
        {
            // Заголовок, номер начальной недели встречи
            tbHeader.Text = string.Format(tbHeader.Text, (RoomNumber)((int)MainSettings.CurrentRoom + 1));
            // Only the date part is shown, in the same fixed format as the job name.
            tbWeekFrom.Text = Meet.WeekFrom.Date.ToString("dd.MM.yyyy");

            // Устанавливаем значения сам встречи - темы, жемчужины мысли, занятия...
            templateMaterial.Value = Meet.Material;
            templateNoteThoughts.Value = Meet.PearlsTeller;
            // Hiding pearls collapses only this control; its grid row is zeroed separately when
            // the next week is hidden.
            templateNoteThoughts.Visibility = MainSettings.CurrentTemplate.HideNoteThoughts ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            // Lessons must be added in this order: UpdateLessonHeights addresses them by index
            // 0..2.
            AddLessonsToPanel();

            // Если для печати указано скрыть следующую неделю
            if (MainSettings.CurrentTemplate.HideNextWeek)
                rowNoteThoughts.Height = new System.Windows.GridLength(0);
        }

        /// <summary>Добавляет занятия шк.уч для печати</summary>
        private void AddLessonsToPanel()
        {
            // Clearing first keeps a repeated fill from duplicating lesson controls.
            panelLessons.Children.Clear();
            panelLessons.Children.Add(new LessonInfoControl(Meet.GetLessonInfo(LessonNumber.FirstBibleReading, MainSettings.CurrentRoom)));   // Чтение
            panelLessons.Children.Add(new LessonInfoControl(Meet.GetLessonInfo(LessonNumber.SkillsFirst, MainSettings.CurrentRoom)));          // Занятие 1
            panelLessons.Children.Add(new LessonInfoControl(Meet.GetLessonInfo(LessonNumber.SkillsSecond, MainSettings.CurrentRoom)));         // Занятие 2

            // Если для печати указано скрыть следующую неделю
            if (!MainSettings.CurrentTemplate.HideNextWeek)
                panelLessons.Children.Add(new NextWeekInfoControl(Meet));
        }


        /// <summary>Указывает, что визуальный интерфейс элемента отображен только что</summary>
        /// <param name="drawingContext">Контекст рисования</param>
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            // Runs on every render, and each pass adds to the comment heights again, so heights
            // depend on how many times the control is rendered.
            base.OnRender(drawingContext);

            // Устанавливаем размеры полей комментариев так, чтобы встреча
            // занила всю доступную страницу А4 (по вертикали)
            UpdateLessonHeights();
        }

        /// <summary>Обновляет высоту комментариев занятий, чтобы поместить их на одну страницу А4</summary>
        private void UpdateLessonHeights()
        {
            bool includesBibleReading = true;
            // The free space is shared equally among the stretched lessons, e.g. ActualHeight 790
            // gives (1090 − 790) / 3 = 100 per lesson. If the page is already taller than 1090,
            // the value is negative and the comments shrink.
            double commentAppend = (PageA4Height - ActualHeight) / (includesBibleReading ? 3 : 2);

            if (includesBibleReading)
                AppendLessonCommentHeight(panelLessons.Children[0] as LessonInfoControl, commentAppend);

            // Indexes 1 and 2 are the two skills lessons added after the reading; the optional
            // next-week control at index 3 is never resized.
            AppendLessonCommentHeight(panelLessons.Children[1] as LessonInfoControl, commentAppend);
            AppendLessonCommentHeight(panelLessons.Children[2] as LessonInfoControl, commentAppend);
        }


        /// <summary>Увеличивает высоту поля комментариев в указанном занятии на определенную величину</summary>
        /// <param name="lessonControl">Элемент занятия, для которого нужно увеличить размер комментариев</param>
        /// <param name="commentAppend">Размер, на который нужно увеличить размер комментариев</param>
        private static void AppendLessonCommentHeight(LessonInfoControl lessonControl, double commentAppend)
        {
            // The "as" cast yields null for any child that is not a LessonInfoControl, so such
            // children are skipped.
            if (lessonControl != null)
                lessonControl.panelComments.Height += commentAppend;
        }

        #endregion
    }
}
