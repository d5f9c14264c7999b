/*
 * Keeps one shared print configuration and prints WPF content through it. The PrintDialog is
 * excluded from XML serialization, so its print ticket is stored in "printer.xml" and the other
 * properties go through AppSettings into "printer_ext.xml". A control can be printed as one
 * visual, or a list of elements as pages of a FixedDocument sized to the printable area. A control
 * can also be rendered at triple resolution into a JPEG file, a stream or the clipboard. Holding
 * Shift when printing opens the printer dialog first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml;
using System.Xml.Serialization;
using MelnoDex.Common;
using Microsoft.Win32;
using Path = System.IO.Path;

namespace MelnoDex
{
    public class PrinterSettings : AppSettings
    {
        /// <summary>
        /// The A6 values below are exactly half of these.
        /// </summary>
        public const double PageWidth = 776.84;
        public const double PageHeight = 1052.1;

        public const double PageWidthA6 = 388.42;
        public const double PageHeightA6 = 526.05;

        public const double DefaultPadding = 24;

        private const string PrinterSettingsFileName = "printer.xml";

        private string defaultSaveFolder;
        public PrinterSettings()
        {
        }

        private PrinterSettings(bool autoInit)
        {
            if (autoInit)
            {
                LoadSettings();
            }
        }

        public bool SavePrintCopiesCount { get; set; }

        public string SaveFolder
        {
            get => defaultSaveFolder ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "print");
            set
            {
                // Assigning the current value again is ignored. Any new value saves both settings
                // files at once, though the XML part is skipped while
                // AppSettings.SaveLoadProcessing is set.
                if (value == defaultSaveFolder) return;
                defaultSaveFolder = value;
                SaveSettings();
            }
        }

        [XmlIgnore]
        public PrintDialog Dialog { get; set; } = new PrintDialog();

        /// <summary>
        /// The private constructor, which also reads the stored print ticket, is used only when
        /// Load returns null.
        /// </summary>
        public static PrinterSettings Instance { get; } = Load<PrinterSettings>(Utils.GetFullSettingsPath(Path.GetFileNameWithoutExtension(PrinterSettingsFileName) + "_ext.xml"))
                                                          ?? new PrinterSettings(true);
        public bool Setup()
        {
            bool result;
            try
            {
                result = Dialog.ShowDialog().Value;
            }
            catch (PrintQueueException)
            {
                //неправильно выбранный принтер, например от старых пользователь
                Dialog = new PrintDialog();
                // The replacement dialog starts without the stored ticket.
                result = Dialog.ShowDialog().Value;
            }
            // Saves whether the user confirmed or cancelled.
            SaveSettings();
            return result;
        }

        public void PreparePrint(FrameworkElement control)
        {
            if (control == null) return;
            var parent = (FrameworkElement) control.Parent;
            // Climbs to the first focusable logical parent and makes it the focused element of the
            // control's focus scope. If no parent is focusable, the focused element is cleared.
            while (parent != null && !parent.Focusable)
            {
                parent = (FrameworkElement) parent.Parent;
            }

            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(control), parent);
        }

        public void PrintControl(FrameworkElement control, string description)
        {
            PrintControl(control, description, true);
        }

        public void PrintControl(FrameworkElement control, string description, bool preparePrint)
        {
            // Shift held at print time opens the setup dialog; cancelling it cancels printing.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                if (!Setup())
                    return;
            }

            if (preparePrint) PreparePrint(control);

            try
            {
                try
                {
                    Dialog.PrintVisual(control, description);
                }
                catch (PrintingNotSupportedException)
                {
                    //Программа не может печатать на выбранном принтере. Выберите другой принтер и попробуйте печать ещё раз.
                    var dialog = new PrintDialog();
                    // This dialog serves this print only and is not stored in Dialog.
                    if (dialog.ShowDialog() == true)
                    {
                        dialog.PrintVisual(control, description);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure, including one from the fallback dialog, is shown and logged
                // instead of thrown.
                Utils.ShowErrorMessage("Ошибка печати", ex.Message);
                LogFile.Default.WriteException(ex, "Printing");
            }
        }

        public void PrintControl(List<UIElement> multipageControls, string description)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                if (!Setup())
                    return;
            }

            var fixedDocument = new FixedDocument();
            fixedDocument.DocumentPaginator.PageSize = new Size(Dialog.PrintableAreaWidth, Dialog.PrintableAreaHeight);
            foreach (var multipageControl in multipageControls)
            {
                var page = new FixedPage
                {
                    Width = fixedDocument.DocumentPaginator.PageSize.Width,
                    Height = fixedDocument.DocumentPaginator.PageSize.Height
                };
                // An element can have only one parent, so the passed elements must not already sit
                // in another container.
                page.Children.Add(multipageControl);

                var pageContent = new PageContent();
                ((IAddChild)pageContent).AddChild(page);
                fixedDocument.Pages.Add(pageContent);
            }

            try
            {
                Dialog.PrintDocument(fixedDocument.DocumentPaginator, description);
            }
            catch (PrintJobException)
            {
                //The print job is corrupted. Verify that the print settings are Valid. Error 0x800706D9
                Dialog.PrintTicket = new PrintTicket();
                // After a failed job the ticket is reset to defaults and the queue refreshed. The
                // job is not retried and the exception does not reach the caller.
                Dialog.PrintQueue.Refresh();
            }
        }

        public bool PrintAsPicture(FrameworkElement control, string defaultFileName, bool showPrintDialog)
        {
            // Вызов диалога сохранения
            if (showPrintDialog)
            {
                var dialog = new SaveFileDialog
                {
                    Filter = "Jpeg Files|*.jpg",
                    FileName = defaultFileName,
                    InitialDirectory = SaveFolder
                };

                // Created before the dialog so that InitialDirectory exists.
                Directory.CreateDirectory(SaveFolder);
                if (dialog.ShowDialog() != true)
                {
                    return false;
                }
                // Assigning SaveFolder also saves it, so the next dialog opens in this folder.
                SaveFolder = Path.GetDirectoryName(dialog.FileName);
                // The extension check is case-sensitive: "scan" and "scan.JPG" both get ".jpg"
                // appended, while "scan.jpg" stays as it is.
                defaultFileName = Path.GetExtension(dialog.FileName) == ".jpg" ? dialog.FileName : dialog.FileName + ".jpg";
            }
            else
            {
                defaultFileName = Path.Combine(SaveFolder, defaultFileName);
            }
            PrintAsPicture(control, defaultFileName);
            return true;
        }

        public void PrintAsPicture(FrameworkElement control, string fileName)
        {
            // Writing to a ".tmp" file first means an existing picture is replaced only after
            // encoding finishes.
            var tempFile = fileName + ".tmp";
            using (var fs = new FileStream(tempFile, FileMode.Create, FileAccess.Write))
            {
                PrintAsPicture(control, fs);
            }
            File.Delete(fileName);
            File.Move(tempFile, fileName);
        }

        public void PrintAsPicture(FrameworkElement control, Stream stream)
        {
            var image = RenderControlToImage(control);
            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            encoder.Save(stream);
        }

        private static RenderTargetBitmap RenderControlToImage(FrameworkElement control)
        {
            // Три, потому что картинка меньше по размеру чем в принтере
            var result = new RenderTargetBitmap((int) control.ActualWidth * 3, (int) control.ActualHeight * 3, 96d*3 , 96d*3, PixelFormats.Pbgra32);
            // The pixel size is the truncated width and height tripled, at 288 DPI. For example,
            // 200.6 × 100 gives 600 × 300 pixels, whose size in device-independent units is 200 ×
            // 100, used here and for layout.
            var background = new Rectangle { Width = result.Width, Height = result.Height, Fill = Brushes.White };
            control.Measure(new Size(result.Width, result.Height));
            control.Arrange(new Rect(new Size(result.Width, result.Height)));
            control.ApplyTemplate();
            control.UpdateLayout();

            // The white rectangle is drawn first so it lies beneath the control.
            result.Render(background);
            result.Render(control);
            return result;
        }

        public void PrintToClipboard(FrameworkElement control)
        {
            Clipboard.SetImage(RenderControlToImage(control));
        }

        private void LoadSettings()
        {
            var fullFileName = Utils.GetFullSettingsPath(PrinterSettingsFileName);
            if (!File.Exists(fullFileName))
                return;

            try
            {
                ReadPrintTicket(fullFileName);
            }
            catch (XmlException ex)
            {
                // A malformed ticket is only logged, and the dialog keeps its current ticket.
                LogFile.Default.WriteException(ex);
            }
            Load<PrinterSettings>(Utils.GetFullSettingsPath(Path.GetFileNameWithoutExtension(PrinterSettingsFileName) + "_ext.xml"));
        }

        private void ReadPrintTicket(string fileName)
        {
            using (var priFs = new FileStream(fileName, FileMode.Open))
            {
                Dialog.PrintTicket = new System.Printing.PrintTicket(priFs);
                // Unless SavePrintCopiesCount is set, a restored ticket prints a single copy.
                if (!SavePrintCopiesCount)
                    Dialog.PrintTicket.CopyCount = 1;
                Dialog.PrintQueue?.Refresh();
            }
        }

        private void SaveSettings()
        {
            // FileMode.Create overwrites the previous ticket.
            using (var priFs = new FileStream(Utils.GetFullSettingsPath(PrinterSettingsFileName), FileMode.Create))
            {
                Dialog.PrintTicket.SaveTo(priFs);
            }
            Save(this, Utils.GetFullSettingsPath(Path.GetFileNameWithoutExtension(PrinterSettingsFileName) + "_ext.xml"));
        }
    }
}
