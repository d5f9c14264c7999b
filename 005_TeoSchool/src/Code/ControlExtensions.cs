/*
 * Adds two helpers for WPF controls that do nothing on null: one sets visibility, the other
 * re-applies the data context.
 */
namespace TeoSchool.Code
{
    using System.Windows;
    using System.Windows.Controls;

    internal static class ControlExtensions
    {
        public static void Hide(this Control control, bool collapsed = true)
        {
            if (control == null)
                return;

            // Hide(false) makes the control Visible.
            control.Visibility = collapsed
                ? Visibility.Collapsed
                : Visibility.Visible;
        }

        public static void ResetDataContext(this Control control)
        {
            if (control == null)
                return;

            var dataContext = control.DataContext;
            // Setting null first turns the next assignment into a real change, so WPF re-evaluates
            // bindings.
            control.DataContext = null;
            control.DataContext = dataContext;
        }
    }

}
