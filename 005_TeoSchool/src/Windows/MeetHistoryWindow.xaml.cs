/*
 * Shows one meeting week and lets the user step through its saved history versions. Setting
 * MeetInfo keeps the live week, shows a clone in a new MeetWeekControl, and the history is loaded
 * on a worker thread after the first render, with the toolbar disabled until then. Versions are
 * ordered by SyncDate, and the navigator's position decides which version or the live clone is
 * shown. Restore copies the shown brother and room student lists back into the live week and
 * raises change notifications for all its properties. Dispose releases the HistoryService.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using MelnoDex.Common;
using TeoSchool.Code.Entity;
using TeoSchool.Code.History;
using TeoSchool.UIControls.OurMinistry;

namespace TeoSchool.Windows
{
    public sealed partial class MeetHistoryWindow: IDisposable
    {
        private readonly HistoryService historyService = new HistoryService();
        private MeetInfo meetInfo;
        /// <summary>
        /// Starts as the Empty navigator so UpdateView has a value to read even when loading
        /// returns nothing.
        /// </summary>
        private HistoryNavigator historyNavigator = HistoryNavigator.Empty;
        /// <summary>
        /// Replaced on every Init, which discards the previous control.
        /// </summary>
        private MeetWeekControl currentMeetWeek;

        public MeetHistoryWindow()
        {
            InitializeComponent();
        }

        public MeetInfo MeetInfo
        {
            get => meetInfo;
            set
            {
                meetInfo = value;
                // The clone keeps the displayed week separate from the live one; a null MeetInfo
                // gives a null CurrentMeetInfo. Init rebuilds the view at once.
                CurrentMeetInfo = value?.Clone();
                Init();
            }
        }

        public MeetInfo CurrentMeetInfo { get; set; }

        private void Init()
        {
            currentMeetWeek = new MeetWeekControl(CurrentMeetInfo) { };
            mainGrid.Children.Clear();
            mainGrid.Children.Add(currentMeetWeek);
        }

        private void MeetHistoryWindow_OnContentRendered(object sender, EventArgs e)
        {
            toolbarButtons.IsEnabled = false;
            // LoadHistoryData runs off the UI thread, so each control change it makes goes through
            // Dispatcher.
            Task.Run(LoadHistoryData).ConfigureAwait(false);
        }

        private async Task LoadHistoryData()
        {
            var history = await historyService.LoadMeetHistory(MeetInfo);
            if (history != null)
            {
                // Oldest first by SyncDate, so going back moves towards older versions.
                historyNavigator = new HistoryNavigator(history.OrderBy(h => h.SyncDate));
            }
            else
                await Dispatcher.InvokeAsync(() => toolbarButtons.Background = Background = Brushes.DarkRed);
            // Runs even when loading returned null, so the toolbar is re-enabled with the Empty
            // navigator and a dark-red background.
            await Dispatcher.InvokeAsync(HistoryLoaded);
        }

        private void HistoryLoaded()
        {
            toolbarButtons.IsEnabled = true;
            UpdateView();
        }

        private void UpdateView()
        {
            buttonPrev.IsEnabled = historyNavigator.AllowBack;
            buttonNext.IsEnabled = historyNavigator.AllowNext;
            // Restore and Current are enabled only while a stored version is shown rather than the
            // live week.
            buttonRestore.IsEnabled = buttonCurrent.IsEnabled = historyNavigator.CurrentHistory != null;
            CurrentMeetInfo = historyNavigator.CurrentHistory == null ? MeetInfo.Clone() : historyNavigator.CurrentHistory.ToMeetInfo();
            // An Index equal to Count means the live week and shows "-". With Count 3, Index 0
            // shows 1 and Index 3 shows "-".
            runNumber.Text = historyNavigator.Index == historyNavigator.Count ? "-" : (historyNavigator.Index + 1).ToString();
            runTotal.Text = historyNavigator.Count.ToString();
            runSyncDate.Text = historyNavigator.CurrentHistory?.SyncDate.ToString(CultureInfo.CurrentUICulture) ?? "текущая";
            Init();
        }

        public void Dispose()
        {
            historyService?.Dispose();
        }

        private void buttonPrev_Click(object sender, RoutedEventArgs e)
        {
            historyNavigator.GoBack();
            UpdateView();
        }

        private void ButtonNext_OnClick(object sender, RoutedEventArgs e)
        {
            historyNavigator.GoNext();
            UpdateView();
        }

        private void ButtonCurrent_OnClick(object sender, RoutedEventArgs e)
        {
            historyNavigator.Reset();
            UpdateView();
        }

        /// <summary>
        /// Each list is replaced only when it differs, with its timestamp set to now; the three
        /// room checks share LastUpdateStudents. Every public property of MeetInfo is then
        /// announced by name through reflection so bound views refresh.
        /// </summary>
        private void ButtonRestore_OnClick(object sender, RoutedEventArgs e)
        {
            if (!MeetInfo.BrotherIds.SequenceEqual(CurrentMeetInfo.BrotherIds))
            {
                MeetInfo.BrotherIds = CurrentMeetInfo.BrotherIds;
                MeetInfo.LastUpdateBrothers = DateTime.UtcNow;
            }
            if (!MeetInfo.Room1StudentIds.SequenceEqual(CurrentMeetInfo.Room1StudentIds))
            {
                MeetInfo.Room1StudentIds = CurrentMeetInfo.Room1StudentIds;
                MeetInfo.LastUpdateStudents = DateTime.UtcNow;
            }
            if (!MeetInfo.Room2StudentIds.SequenceEqual(CurrentMeetInfo.Room2StudentIds))
            {
                MeetInfo.Room2StudentIds = CurrentMeetInfo.Room2StudentIds;
                MeetInfo.LastUpdateStudents = DateTime.UtcNow;
            }
            if (!MeetInfo.Room3StudentIds.SequenceEqual(CurrentMeetInfo.Room3StudentIds))
            {
                MeetInfo.Room3StudentIds = CurrentMeetInfo.Room3StudentIds;
                MeetInfo.LastUpdateStudents = DateTime.UtcNow;
            }
            foreach (var propertyInfo in typeof(MeetInfo).GetProperties())
                MeetInfo.RaiseUpdatePropertyEvent(propertyInfo.Name);
            Close();
        }
    }
}
