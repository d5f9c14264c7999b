/*
 * Maps an AccessRoles flags value to check boxes found by name: each enum value n is paired with a
 * box named "cbAccessRole" followed by n, so a value of 4 looks up cbAccessRole4. The getter ORs
 * together the roles whose boxes are checked, and the setter checks each box whose flag appears in
 * the value. Roles without a matching box are skipped both ways.
 */
using System.Windows;
using System.Windows.Controls;
using TeoSchool.Code.Sync;

namespace TeoSchool.Windows
{
    public partial class EditUserRolesWindow
    {
        public EditUserRolesWindow()
        {
            InitializeComponent();
        }

        public AccessRoles SelectedRoles
        {
            get
            {
                var result = AccessRoles.None;
                foreach (AccessRoles role in System.Enum.GetValues(typeof(AccessRoles)))
                {
                    var cb = (CheckBox)FindName("cbAccessRole" + (int)role);
                    if (cb != null)
                        if (cb.IsChecked.GetValueOrDefault())
                            result |= role;
                }
                return result;
            }
            set
            {
                foreach (AccessRoles role in System.Enum.GetValues(typeof(AccessRoles)))
                {
                    var cb = (CheckBox)FindName("cbAccessRole" + (int)role);
                    if (cb != null)
                        cb.IsChecked = (value & role) != 0;
                }
            }
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
