/*
 * Lays out one LessonMinistryPrint2018Control per student lesson and prints them on A4, four per
 * page in a two-column grid. Printing first saves a JPEG snapshot of the whole control in a Print
 * folder beside the executable, and an image-only request stops there. With up to four slips the
 * control itself is printed; with more, the slips are moved out of panelItems into the pages of a
 * FixedDocument, so the panel no longer holds them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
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
	/// Логика взаимодействия для LessonsA4PrintControl.xaml
	/// </summary>
	public partial class LessonsA4PrintControl : IPrintableControl
	{
        private readonly IList<StudentLessonInfo> infos;

		public LessonsA4PrintControl()
		{
			InitializeComponent();
		}

		public LessonsA4PrintControl(IList<StudentLessonInfo> infos) : this()
		{
			this.infos = infos;
			
			for (int i = 0; i < infos.Count; i++)
			{
	            var control = new LessonMinistryPrint2018Control(infos[i]);

				// The first two of every group of four (indices 0, 1, 4, 5, ...) get a 10-unit
				// left padding.
				if (i % 4 == 0 || i % 4 == 1)
				{
					control.Padding = new Thickness(10, 0, 0, 0);
				}
				panelItems.Children.Add(control);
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

	    public bool PrintMultiplePages(bool printToImage)
	    {
		    // Holding either Shift key opens printer setup first; cancelling it aborts with false.
		    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
		    {
			    if (!PrinterSettings.Instance.Setup()) return false;
		    }

	        var tempDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Print");
		    Directory.CreateDirectory(tempDir);

		    string description = string.Format(CultureInfo.CurrentUICulture, "{0:yyyyMMddhhmmss}. Задания по ШТС. ", DateTime.Now);
		    PrinterSettings.Instance.PrintAsPicture(this, Path.Combine(tempDir, description + ".jpg"), printToImage);

		    if (printToImage) return true;

			if (panelItems.Children.Count <= 4)
			{
				PrinterSettings.Instance.PrintControl(this, "Задания по ШТС.");
				return true;
			}

			var dialog = PrinterSettings.Instance.Dialog;
			var doc = new FixedDocument();

			// Pages take the printable area of the shared print dialog.
			doc.DocumentPaginator.PageSize = new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);

			UniformGrid grid = null;
		    // The list is copied because the loop removes these slips from panelItems.Children.
		    var list = panelItems.Children.OfType<LessonMinistryPrint2018Control>().OfType<Control>().ToList();
			for (int i = 0; i < list.Count; i++)
			{
				// Every fourth slip starts a new page with a fresh two-column grid; for example, 9
				// slips give pages holding 4, 4 and 1.
				if (i % 4 == 0)
				{
					var page = new FixedPage();
					page.Width = doc.DocumentPaginator.PageSize.Width;
					page.Height = doc.DocumentPaginator.PageSize.Height;

					var content = new PageContent();
					((IAddChild) content).AddChild(page);
					doc.Pages.Add(content);

					page.Children.Add(grid = new UniformGrid {Columns = 2});
				}

			    if (grid != null)
			    {
			        // A WPF element can have only one parent, so the slip leaves the panel before
			        // joining the page grid.
			        panelItems.Children.Remove(list[i]);
			        grid.Children.Add(list[i]);
			    }
			}

			PrinterSettings.Instance.Dialog.PrintDocument(doc.DocumentPaginator, "Задания по ШТС.");
			return true;
		}
	}
}
