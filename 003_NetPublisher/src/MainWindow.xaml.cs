/*
 * Shows the publish prompt: the Yes button counts down from 5 and presses itself at zero unless a
 * mouse press stops the count, and the window minimizes one tick after publishing starts. A 100 ms
 * timer copies the publisher's path and percent into the label, progress bar and taskbar, and
 * messages from the added debug listener are appended to the log box. Both timers fire on pool
 * threads, so every UI change goes through Dispatcher.Invoke. The window closes itself when
 * PublishFinished is raised.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shell;
using System.Diagnostics;
using System.Timers;
using System.Globalization;
using NetPublisher.Properties;

namespace NetPublisher
{

    public partial class MainWindow : IDisposable
    {
        private readonly Timer _runTimer;
        /// <summary>
        /// Counts 5 down to 0 before publishing; StartPublish sets -1 so the next tick only
        /// minimizes.
        /// </summary>
        private Int32 _secondsLeft = 5;
        private readonly Timer _currentFileTimer;
        private AutoPublisher _autoPublisher;
        private ProcessDoneEventArgs _lastEvents;

        public MainWindow()
        {
            InitializeComponent();
            _runTimer = new Timer(1000);
            _runTimer.Elapsed += _runTimer_Elapsed;
            _currentFileTimer = new Timer(100);
            _currentFileTimer.Elapsed += _currentFileTimer_Elapsed;
            cbNewOnly.IsChecked = Settings.Default.OnlyNew;
            var listener = new DebugOutputListener();
            listener.DebugMessage += listener_DebugMessage;
            Debug.Listeners.Add(listener);
        }
        void listener_DebugMessage(object sender, DebugMessageArgs e)
        {
            RunInUiThread(() =>
            {
                tbLog.AppendText(e.Message);
                tbLog.ScrollToEnd();
            });
        }
        void _currentFileTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Dispatcher.Invoke(new Action(UpdateCurrentProcess));
        }

        private void RunInUiThread(Action action)
        {
            Dispatcher.Invoke(action);
        }

        private void UpdateCurrentProcess()
        {
            // The progress bar takes 0 to 100 while the taskbar expects 0 to 1; e.g. 45 percent
            // sets 45 and 0.45.
            taskBarInfo.ProgressValue = (progressPublish.Value = _autoPublisher.CurrentProgressPercents) / 100;
            lblFilePath.Content = _autoPublisher.CurrentPath;
        }

        private void _autoPublisher_PublishFinished(object sender, EventArgs e)
        {
            // Raised on the publisher's worker thread, so closing is marshalled to the UI thread.
            Dispatcher.Invoke(new Action(Close));
        }

        private void _runTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _secondsLeft--;
            Dispatcher.Invoke(new Action(UpdateStartPublishTimer));
        }

        private void UpdateStartPublishTimer()
        {

            if (_secondsLeft >= 0)
                btnYes.Content = String.Format(CultureInfo.CurrentCulture, "Yes ({0})", _secondsLeft);
            // Starting at 5, the fifth tick reaches 0 and presses Yes. A value below 0 appears
            // only after StartPublish, so that tick stops the timer and minimizes.
            if (_secondsLeft == 0)
                btnYes_Click(btnYes, null);
            else if (_secondsLeft < 0)
            {
                _runTimer.Stop();
                WindowState = WindowState.Minimized;
            }
        }

        private void StartPublish()
        {
            _runTimer.Stop();
            _currentFileTimer.Start();
            _autoPublisher.Publish();
            
            Height = 320;
            tbLog.Visibility = Visibility.Visible;
            taskBarInfo.ProgressState = TaskbarItemProgressState.Normal;
            taskBarInfo.ProgressValue = 0;
            lblPublish.Visibility = Visibility.Hidden;
            progressPublish.Visibility = Visibility.Visible;
            _secondsLeft = -1;
            // Restarted only so the next tick, with the count at -1, minimizes the window.
            _runTimer.Start();
        }

        public void Dispose()
        {
            if (_runTimer != null)
                _runTimer.Dispose();
            if (_currentFileTimer != null)
                _currentFileTimer.Dispose();
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // The countdown begins once the window's native handle exists.
            _runTimer.Start();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            // Starts a publish while the publisher is not working; afterwards the same button
            // toggles Paused, which UploadFiles honours between files.
            if (!_autoPublisher.IsWorking)
                StartPublish();
            else
            {
                _autoPublisher.Paused = !_autoPublisher.Paused;
                taskBarInfo.ProgressState = _autoPublisher.Paused ? TaskbarItemProgressState.Paused : TaskbarItemProgressState.Normal;
            }
            btnYes.Content = _autoPublisher.Paused ? "Continue" : "Pause";
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _runTimer.Stop();
            // Asks only while a publish is working; No keeps it running with the countdown already
            // stopped.
            if(_autoPublisher.IsWorking)
                if (MessageBox.Show("The publishing in process. Are you sure to break it?", "Stop Publish",
                                MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;
            // Stop only flags the worker; the window closes without waiting for the current file.
            _autoPublisher.Stop();
            _currentFileTimer.Stop();
            Close();
        }

        private void btnQuick_Click(object sender, RoutedEventArgs e)
        {
            // Nothing resets this flag, so it stays set for later publishes; it is passed to Parse
            // for each server.
            _autoPublisher.QuickPublish = true;
            btnYes_Click(btnYes, e);
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            _autoPublisher.OpenFtpSettings();
        }

        private void CbNewOnly_OnChecked(object sender, RoutedEventArgs e)
        {
            // UploadFiles reads this setting before each file, so a change also affects the rest
            // of a running publish.
            Settings.Default.OnlyNew = cbNewOnly.IsChecked.GetValueOrDefault();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _autoPublisher = new AutoPublisher();
            _autoPublisher.PublishFinished += _autoPublisher_PublishFinished;
            lbServers.ItemsSource = _autoPublisher.FileParser.FtpServers;
            // The first server is preselected so that a countdown start publishes to at least that
            // one.
            if (_autoPublisher.FileParser.FtpServers.Count > 0)
            {
                lbServers.SelectedIndex = 0;
                lbServers.SelectedItem = _autoPublisher.FileParser.FtpServers[0];
                _autoPublisher.FileParser.FtpServers[0].IsSelected = true;
            }
        }

        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any press anywhere in the window, including on a button, ends the auto-start
            // countdown before the click is handled.
            _runTimer.Stop();
            btnYes.Content = "Yes";
        }

        private void lbServers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (FtpConnectionString server in _autoPublisher.FileParser.FtpServers)
            {
                // Mirrors the list selection into IsSelected, which PublishTo uses to skip
                // servers; a null SelectedItems deselects all.
                server.IsSelected = lbServers.SelectedItems != null
                    && lbServers.SelectedItems.Contains(server);
            }
        }
    }
}
