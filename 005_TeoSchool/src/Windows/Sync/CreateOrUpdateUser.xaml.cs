using MelnoDex.Common;

namespace TeoSchool.Windows.Sync;

/// <summary>
/// Interaction logic for CreateOrUpdateUser.xaml
/// </summary>
public partial class CreateOrUpdateUser : UserPosWindow
{
    /// <summary>
    /// This window has no content or logic of its own yet.
    /// </summary>
    public CreateOrUpdateUser()
    {
        InitializeComponent();
    }
}
