/*
 * A dialog window whose OK and Cancel handlers set DialogResult to true or false and close it, so
 * ShowDialog returns the user's choice.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelnoDex.UIControls
{
	/// <summary>
	/// Interaction logic for PromptWindow.xaml
	/// </summary>
	public partial class PromptWindow : Window
	{
		public PromptWindow()
		{
			InitializeComponent();
		}

		private void ButtonOkClick(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void ButtonCancelClick(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}
	}
}
