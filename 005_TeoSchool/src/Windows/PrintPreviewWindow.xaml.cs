/*
 * Shows a print preview of one of several print layouts and prints it. Each constructor builds a
 * single control, places it in row 1 of mainGrid and keeps it in printControl. The buttons prepare
 * that control, then print pages, save it as an image or copy it to the clipboard. After a print,
 * raise OnPrintDone and close the window. meetWeekControl is only set for the with-comments meet
 * layout, and Init is called on it after it joins the grid.
 */
using MelnoDex;
using MelnoDex.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TeoSchool.Code;
using TeoSchool.Code.Entity;
using TeoSchool.UIControls;
using TeoSchool.UIControls.MeetTemplates;
using TeoSchool.UIControls.OurMinistry;
using Grid = System.Windows.Controls.Grid;
using ListBox = System.Windows.Controls.ListBox;

namespace TeoSchool.Windows;

/// <summary>
/// Interaction logic for PrintPreviewWindow.xaml
/// </summary>
public partial class PrintPreviewWindow : UserPosWindow
{
    /// <summary>
    /// Raised after a finished print, image save or clipboard copy, just before the window closes.
    /// </summary>
    public event PrintDone OnPrintDone;

    /// <summary>
    /// Stays null when the parameterless constructor is used alone, so the print buttons then do
    /// nothing or pass null on.
    /// </summary>
    private readonly FrameworkElement printControl;
    private MeetWeekControl meetWeekControl;

    public PrintPreviewWindow()
    {
        InitializeComponent();
    }

    public PrintPreviewWindow(StudentLessonInfo studentLessonInfo) : this()
    {
        printControl = new LessonMinistryPrint2018Control(studentLessonInfo);
        Grid.SetRow(printControl, 1);
        mainGrid.Children.Add(printControl);
    }

    public PrintPreviewWindow(IList<PrintQuote> printQuotes, bool printAtA6) : this()
    {
        var lessonInfos = printQuotes.Select(pq => pq.ToLessonInfo()).ToList();

        // printAtA6 picks the small-page layout; both layouts take the same lesson list.
        printControl = printAtA6 ? new LessonsA6PrintControl(lessonInfos) : new LessonsA4PrintControl(lessonInfos);
        Grid.SetRow(printControl, 1);
        mainGrid.Children.Add(printControl);
        // The big-font toggle is hidden for quote prints.
        buttonShowBigFont.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// With no schedule type given, OurChristiansLife is used, which falls to the default branch
    /// below.
    /// </summary>
    public PrintPreviewWindow(MeetInfo meetInfo) : this(meetInfo, PrintScheduleType.OurChristiansLife)
    {
    }

    public PrintPreviewWindow(MeetInfo meetInfo, PrintScheduleType scheduleType) : this()
    {
        if (meetInfo == null)
            throw new ArgumentNullException(nameof(meetInfo));

        // The saved big-font choice is set on the toggle and the app styles before the print
        // control is created.
        buttonShowBigFont.IsChecked = MainSettings.Current.UseBigFont;
        App.Styles.UseBigFont = MainSettings.Current.UseBigFont;

        printControl = CreatePrintControl(meetInfo, scheduleType);
        Grid.SetRow(printControl, 1);
        mainGrid.Children.Add(printControl);
        meetWeekControl?.Init();
    }

    private FrameworkElement CreatePrintControl(MeetInfo meetInfo, PrintScheduleType scheduleType)
    {
        // Cleared first so only the with-comments branch leaves a control for the constructor to
        // Init.
        meetWeekControl = null;
        switch (scheduleType)
        {
            case PrintScheduleType.MonthGeneralForAll:
                Background = Brushes.LightGray;
                return new OurMinistreMeetSchedulePrintControl(meetInfo);
            case PrintScheduleType.NewOurMinistry2018:
                return CreateNewOurMinistry2018PrintControl(meetInfo);
            case PrintScheduleType.NewOurMinistry2018WithComments:
                return CreateOurMinistry2018WithCommentsPrintControl(meetInfo);
            default:
            {
                // Meetings flagged IsOurMinistry get their own layout; all others use
                // MeetPrintControl.
                return meetInfo.IsOurMinistry
                    ? new OurMinistryMeetPrintControl(meetInfo)
                    : new MeetPrintControl(meetInfo);
            }
        }
    }

    private FrameworkElement CreateOurMinistry2018WithCommentsPrintControl(MeetInfo meetInfo)
    {
        meetWeekControl = new MeetWeekControl(meetInfo)
            {ShowHeader = true, ShowChairmanInfo = true, LessonWrapping = TextWrapping.Wrap};

        return new PrintableStackPanel()
            { PrintDescription=meetInfo.ChairmanBrother?.SmallName + " - " + meetInfo.DisplayWeekFrom,
            Children =
            {
                meetWeekControl,
                new NextWeekInfoControl(meetInfo){Padding = new Thickness(20,0,0,0)}
            }};
    }

    private static FrameworkElement CreateNewOurMinistry2018PrintControl(MeetInfo meetInfo)
    {
        return new PrintableStackPanel()
            { PrintDescription = meetInfo.ChairmanBrother?.SmallName + " - " + meetInfo.DisplayWeekFrom, 
                Children =
                {
                    new StackPanel(),
                    new MeetWeekControl(meetInfo){ShowHeader = true},
                    new MeetWeekControl(meetInfo.NextMeet){ShowFooter = true}
                }};
    }

    private void ButtonPrint_Click(object sender, RoutedEventArgs e)
    {
        // Only the 2018 lesson control is prepared before a page print.
        if(printControl is LessonMinistryPrint2018Control lessonPrintControl)
            lessonPrintControl.PrepareForPrint();
        RunPrintPages();
    }

    private void ButtonPrintWithSettings_Click(object sender, RoutedEventArgs e)
    {
        if(printControl is LessonMinistryPrint2018Control lessonPrintControl)
            lessonPrintControl.PrepareForPrint();
        // If the printer settings dialog returns false, nothing is printed.
        if (!PrinterSettings.Instance.Setup())
            return;

        RunPrintPages();
    }

    private void RunPrintPages()
    {
        if (printControl is not IPrintableControl printable)
            return;

        // A failed or cancelled print leaves the window open and raises no event.
        if (!printable.PrintMultiplePages())
            return;

        OnPrintDone?.Invoke();

        Close();
    }

    public void ShowAndPrint()
    {
        Show();
        // Passing nulls is fine because the click handler ignores both arguments.
        ButtonPrint_Click(null, null);
        Close();
    }

    private void ButtonPrintImage_Click(object sender, RoutedEventArgs e)
    {
        if(printControl is LessonMinistryPrint2018Control lessonPrintControl)
            lessonPrintControl.PrepareForPrint();
            
        if (printControl is not IPrintableControl printable)
            return;

        if (!printable.PrintToImageFile())
            return;

        OnPrintDone?.Invoke();

        Close();
    }

    private void ButtonCopyImage_Click(object sender, RoutedEventArgs e)
    {
        // Unlike the other buttons, this prepares any printable control, then always raises
        // OnPrintDone and closes.
        if(printControl is IPrintableControl iprint)
            iprint.PrepareForPrint();
            
        PrinterSettings.Instance.PrintToClipboard(printControl);
        OnPrintDone?.Invoke();
        Close();
    }

    private void ButtonShowBigFont_Click(object sender, RoutedEventArgs e)
    {
        // The toggle only updates the saved setting, which the meeting constructor reads the next
        // time the window opens.
        MainSettings.Current.UseBigFont = buttonShowBigFont.IsChecked.GetValueOrDefault();
    }
}
