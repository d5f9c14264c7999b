/*
 * Lets the user pick one entry from a list. A selection change records the item, and a double
 * click confirms it and closes the window with DialogResult true.
 */
using System.Collections;
using System.Windows.Controls;
using System.Windows.Input;
using MelnoDex.Common;

namespace MelnoDex
{
    public partial class SelectItemWindow
    {

        public SelectItemWindow()
        {
            InitializeComponent();
        }

        public object SelectedItem { get; set; }

        public void InitSource(IList source)
        {
            lbItems.ItemsSource = source;
        }

        private void lbItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection keeps the previously picked item.
            if (lbItems.SelectedItem != null)
                SelectedItem = lbItems.SelectedItem;
        }

        private void lbItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (SelectedItem == null)
                return;
            // Setting DialogResult requires the window to have been opened with ShowDialog.
            DialogResult = true;
            Close();
        }
    }
}
