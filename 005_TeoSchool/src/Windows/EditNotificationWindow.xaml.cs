/*
 * Edits a CongregationNotificationInfo in place. The constructor shows its Period as one of six
 * radio buttons and its Message in a text box; OK writes both back and Remove blanks the message.
 * The parameterless constructor edits a fresh, empty instance.
 */
using System;
using System.Windows;
using MelnoDex.Common;
using TeoSchool.Annotations;
using TeoSchool.Code.Entity;

namespace TeoSchool.Windows
{
    /// <summary>
    /// Interaction logic for EditNotificationWindow.xaml
    /// </summary>
    public partial class EditNotificationWindow
    {
        /// <summary>
        /// The caller's own object. Changes are visible to the caller through its reference rather
        /// than being returned.
        /// </summary>
        private readonly CongregationNotificationInfo notificationInfo;

        public EditNotificationWindow()
            : this(new CongregationNotificationInfo() { })
        { }

        public EditNotificationWindow([NotNull] CongregationNotificationInfo notificationInfo)
        {
            this.notificationInfo = notificationInfo ?? throw new ArgumentNullException(nameof(notificationInfo));
            InitializeComponent();
            Init();
        }

        private void Init()
        {
            // A Period outside 0 to 5 leaves every radio button unchecked. Saving then stores 0
            // through the final fallback: a Period of 7 comes back as 0.
            this.radioRepeatNone.IsChecked = notificationInfo.Period == 0;
            this.radioRepeat1.IsChecked = notificationInfo.Period == 1;
            this.radioRepeat2.IsChecked = notificationInfo.Period == 2;
            this.radioRepeat3.IsChecked = notificationInfo.Period == 3;
            this.radioRepeat4.IsChecked = notificationInfo.Period == 4;
            this.radioRepeat5.IsChecked = notificationInfo.Period == 5;
            this.tbMessage.Text = notificationInfo.Message;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = null;
            Close();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            notificationInfo.Message = tbMessage.Text;
            // The first checked button decides the value, and 0 is stored when none is checked.
            notificationInfo.Period = radioRepeatNone.IsChecked.GetValueOrDefault() ? 0 :
                radioRepeat1.IsChecked.GetValueOrDefault() ? 1 :
                radioRepeat2.IsChecked.GetValueOrDefault() ? 2 :
                radioRepeat3.IsChecked.GetValueOrDefault() ? 3 :
                radioRepeat4.IsChecked.GetValueOrDefault() ? 4 :
                radioRepeat5.IsChecked.GetValueOrDefault() ? 5 : 0;
            Close();
        }

        private void ButtonRemove_Click(object sender, RoutedEventArgs e)
        {
            // A closed dialog gives false for Cancel too, so removal is reported as an accepted
            // empty message, which the callers drop. Setting DialogResult closes the dialog.
            notificationInfo.Message = string.Empty;
            DialogResult = true;
        }
    }
}
