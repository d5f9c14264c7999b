/*
 * Turns a ListViewItem container into its 1-based row number by asking the owning ListView's
 * generator for the container's index; with no item or no owning ListView the result is 0.
 */
namespace TeoSchool.Code
{
    using System;
    using System.Globalization;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class IndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The hard cast throws for any value that is not a ListViewItem, so only null reaches
            // the 0 result.
            ListViewItem item = (ListViewItem)value;
            ListView listView;

            if (item == null || (listView = ItemsControl.ItemsControlFromItemContainer(item) as ListView) == null)
                return 0;

            return listView.ItemContainerGenerator.IndexFromContainer(item) + 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
