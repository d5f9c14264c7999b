/*
 * Student-row selector for a meeting week that returns the base StyleSelector result, which is
 * null by default, so rows keep their normal style.
 */
using System.Windows;
using System.Windows.Controls;
using TeoSchool.Code.Entity;

namespace TeoSchool.Code.Styles
{
    public class MeetWeekStudentSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            return base.SelectStyle(item, container);
        }

        private static Style GetStyleResource(string resourceName)
        {
            return (Style)Application.Current.FindResource(resourceName);
        }
    }
}
