/*
 * Sets up application-wide WPF handling. Initialize stores the dispatcher, reloads saved window
 * positions, subscribes to unhandled dispatcher exceptions and saves window positions on exit. The
 * exception handler logs the exception, starts an error report, shows the message, waits for the
 * report and then marks the exception handled.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using MelnoDex.Common;

namespace MelnoDex
{
    public static class CoreApplication
    {
        public static bool CatchExceptions { get; set; } = true;

        internal static Dispatcher CurrentDispatcher { get; set; }

        //Подписка на перехват неизвестных исключений
        public static void InitializeErrorNotifications()
        {
            // Removing before adding keeps a single subscription, although InitAll reaches this
            // method twice.
            Application.Current.DispatcherUnhandledException -= Current_DispatcherUnhandledException;
            Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
        }

        private static void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // When disabled, the exception stays unhandled and WPF's default handling applies.
            if (!CatchExceptions) return;
            LogFile.Default.WriteException(e.Exception);
            // For this DLL the user is sent to a download page and the exception is not marked
            // handled.
            if (e.Exception.ToString().IndexOf("msctf.dll", StringComparison.OrdinalIgnoreCase) != -1)
            {
                MessageBox.Show("В вашей системе существует известная ошибка. Установите исправление от Microsoft. Нажмите OK чтобы перейти на страницу загрузки");
                Process.Start("explorer.exe","http://support.microsoft.com/kb/954494/ru");
                return;
            }

            // The report starts before the blocking message box so it runs while the user reads
            // it. Wait has no timeout.
            var task = SendErrorMessage(e.Exception);
            Utils.ShowErrorMessage(Resources.MessageBoxUnhandledExceptionCaption, e.Exception.Message);
            task.Wait(CancellationToken.None);
            e.Handled = true;
        }

        private static Task SendErrorMessage(Exception exception)
        {
            return LogFile.SendTelegramErrorAsync(exception, "New Exception");
        }

        public static void InitAll()
        {
            Initialize();
            InitializeErrorNotifications();
        }

        public static void Initialize()
        {
            CurrentDispatcher = Application.Current.Dispatcher;
            try
            {
                WindowPosition.ReloadSettings();
            }
            catch (XmlException)
            {
            }
            InitializeErrorNotifications();

            Application.Current.Exit += Current_Exit;
        }

        private static void Current_Exit(object sender, ExitEventArgs e)
        {
            WindowPosition.SaveSettings();
        }
    }
}
