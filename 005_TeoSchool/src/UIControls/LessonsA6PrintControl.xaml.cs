/*
 * Prints student lesson slips on A6 paper, one slip per page, and also defines
 * PrintableStackPanel, a StackPanel that forwards its print calls to PrinterSettings. The A6
 * control first saves one JPEG per slip by collapsing every other slip, then shows them all again.
 * Unless only images were requested, it prints on A6 media and restores the dialog's previous
 * paper size afterwards. With more than one slip, the slips are moved out of panelItems into
 * FixedDocument pages.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using MelnoDex;
using TeoSchool.Code;
using TeoSchool.Code.Templates;
using TeoSchool.UIControls.OurMinistry;

namespace TeoSchool.UIControls
{
	/// <summary>
	/// Логика взаимодействия для LessonsA6PrintControl.xaml
	/// </summary>
	public partial class LessonsA6PrintControl : IPrintableControl
	{
        private readonly IList<StudentLessonInfo> infos;

		public LessonsA6PrintControl()
		{
			InitializeComponent();
		}

		public LessonsA6PrintControl(IList<StudentLessonInfo> infos) : this()
		{
			this.infos = infos;

			// Each slip gets a 10-unit top and left padding.
			foreach (var info in infos)
			{
				panelItems.Children.Add(
					new LessonMinistryPrint2018Control(info)
					{
						Padding = new Thickness(10, 10, 0, 0)
					}
				);
			}
		}

        public void PrepareForPrint()
        {
            this.InvalidateVisual();
        }

        public bool PrintMultiplePages()
        {
            return PrintMultiplePages(false);
        }

        public bool PrintToImageFile()
        {
            return PrintMultiplePages(true);
        }

        private bool PrintMultiplePages(bool printToImage)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                if (!PrinterSettings.Instance.Setup()) return false;
            }

            // This name is used only when there are no infos; otherwise each slip builds its own
            // name below.
            string description = string.Format(CultureInfo.CurrentUICulture, "{0:yyyy-MM-dd hh.mm.ss}. Задания по ШТС. ", DateTime.Now);

            if (infos != null && infos.Count > 0)
            {
                for (int i = 0; i < infos.Count; i++)
                {
                    StudentLessonInfo info = infos[i];

                    var student = info.Student?.FullName ?? string.Empty;
                    // The name is the student's full name (empty if there is no student), the week
                    // start as day and abbreviated month, then the speech display name.
                    description = string.Format(CultureInfo.CurrentUICulture, "{2} {0:dd MMM}. {1} ", info.WeekFrom, info.SpeechDisplayName, student);

                    // Panel children are expected to match infos one-to-one and in order, as the
                    // constructor adds them.
                    var el = (LessonMinistryPrint2018Control) panelItems.Children[i];
                    foreach (LessonMinistryPrint2018Control item in panelItems.Children)
                    {
                        // Only the current slip is visible, so each picture holds a single slip.
                        item.Visibility = item == el
                            ? Visibility.Visible
                            : Visibility.Collapsed;
                    }

                    PrepareForPrint();
                    // The last argument is true only for the first slip (i is 0) and only when
                    // printToImage is set; every later slip passes false.
                    PrinterSettings.Instance.PrintAsPicture(this, description + ".jpg", i < 1 & printToImage);
                }

                // All slips are shown again for the paper print below.
                foreach (UIElement item in panelItems.Children)
                    item.Visibility = Visibility.Visible;
            }
            else
            {
                PrinterSettings.Instance.PrintAsPicture(this, description + ".jpg", printToImage);
            }

            if (printToImage) return true;

            var dialog = PrinterSettings.Instance.Dialog;
            // The dialog is shared through PrinterSettings, so its paper size is saved here and
            // restored in finally, even if printing throws.
            var bakSize = dialog.PrintTicket.PageMediaSize;

            try
            {
                // The result is whatever PrintChilds returns: true for a single slip, false after
                // a multi-page document.
                return PrintChilds(dialog);
            }
            finally
            {
                dialog.PrintTicket.PageMediaSize = bakSize;
            }
        }

        private bool PrintChilds(PrintDialog dialog)
        {
            // This sets A6 media on the shared dialog's ticket; the caller restores the previous
            // size.
            dialog.PrintTicket.PageMediaSize = new PageMediaSize(PageMediaSizeName.ISOA6);

            // A single slip is printed as the whole control, without building a document.
            if (panelItems.Children.Count == 1)
            {
                PrinterSettings.Instance.PrintControl(this, "Задания по ШТС.");
                return true;
            }

            var doc = new FixedDocument();

            doc.DocumentPaginator.PageSize = new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);

            // The matching children are copied because the loop moves each one out of panelItems;
            // every slip gets its own page.
            foreach (var child in panelItems.Children.Cast<UIElement>().Where(c => c is LessonMinistryPrint2018Control).ToList())
            {
                var page = new FixedPage();
                page.Width = doc.DocumentPaginator.PageSize.Width;
                page.Height = doc.DocumentPaginator.PageSize.Height;

                var content = new PageContent();
                ((IAddChild)content).AddChild(page);
                doc.Pages.Add(content);

                // An element can have only one parent, so the slip is removed from the panel
                // before it is added to the page.
                panelItems.Children.Remove(child);
                page.Children.Add(child);
            }

            PrinterSettings.Instance.Dialog.PrintDocument(doc.DocumentPaginator, "Задания по ШТС.");
            return false;
        }
	}

    /// <summary>
    /// A StackPanel usable as an IPrintableControl, delegating preparation, paper printing and
    /// image output to PrinterSettings.
    /// </summary>
    public class PrintableStackPanel : StackPanel, IPrintableControl
    {
        private string printDescription;

        public string PrintDescription
        {
            // When no description is set, each read produces a fresh timestamp, so two calls can
            // get different names.
            get => printDescription ?? DateTime.Now.ToString("yyyy-MM-dd.hh.mm.ss");
            set => printDescription = value;
        }

        public void PrepareForPrint()
        {
            PrinterSettings.Instance.PreparePrint(this);
        }

        public bool PrintMultiplePages()
        {
            PrinterSettings.Instance.PrintControl(this, PrintDescription);
            return true;
        }

        public bool PrintToImageFile()
        {
            return PrinterSettings.Instance.PrintAsPicture(this, PrintDescription + ".jpg", true);
        }
    }
}
