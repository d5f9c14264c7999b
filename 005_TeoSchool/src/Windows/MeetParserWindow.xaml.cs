/*
 * Each button builds a fresh MeetInfoParser and writes its output into tbResult; the dictionary
 * button reads tbResult back, so it works on the parsed text or anything typed there.
 */
using System.Windows;
using MelnoDex.Common;
using TeoSchool.Code;

namespace TeoSchool.Windows;

/// <summary>
/// Interaction logic for MeetParserWindow.xaml
/// </summary>
public partial class MeetParserWindow : UserPosWindow
{
    public MeetParserWindow()
    {
        InitializeComponent();
    }

    private void btnGetFromClipboard_Click(object sender, RoutedEventArgs e)
    {
        MeetInfoParser parser = new();
        tbResult.Text = parser.Parse();
    }

    private void BtnCreateDictionary_OnClick(object sender, RoutedEventArgs e)
    {
        MeetInfoParser parser = new();
        tbResult.Text = parser.GetCharDictionary(tbResult.Text);
    }
}
