/*
 * A window that lists the stored FAQ entries as expanders and lets the user run an update check or
 * send a question. Each expander has its question as the header and its answer in a bordered
 * block. The list is rebuilt from Faq.AllQuestions after the constructor reloads the settings and
 * again after each check.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using MelnoDex.Common;
using System.Windows.Input;

namespace MelnoDex.Update
{
	/// <summary>
	/// Interaction logic for FaqView.xaml
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Conscious violation")]
	public partial class FaqWindow : UserPosWindow
	{
		private readonly VersionInfo currentVersion;

		public FaqWindow(VersionInfo currentVersion)
		{
			this.currentVersion = currentVersion;
			InitializeComponent();

			Faq.ReLoadSettings();
			LoadFaq();
		}

		#region Methods

		private void LoadFaq()
		{
			// Clears the panel first, so a rebuild after an update does not duplicate entries.
			panelQuestion.Children.Clear();
			foreach (var question in Faq.AllQuestions)
			{
				var questionControl = CreateQuestionControl(question);
				panelQuestion.Children.Add(questionControl);
			}
		}

		private Control CreateQuestionControl(Faq question)
		{
			var border = new Border
			{
				Background = (Brush)Resources["expanderBrush"],
				BorderThickness = new Thickness(1),
				BorderBrush = new SolidColorBrush(Color.FromRgb(127, 157, 185)),
				CornerRadius = new CornerRadius(4),
				Padding = new Thickness(5),
				Margin = new Thickness(3),
				Child = new TextBlock
				{
					TextWrapping = TextWrapping.Wrap,
					Text = question.Answer,
					Background = (Brush)Resources["expanderBrush"],
				}
			};
			// The expander header is the question and its body is the bordered answer, both
			// wrapping their text.
			var expander = new Expander
			{
				Cursor = Cursors.Hand,
				Content = border,
				Header = new TextBlock
				{
					TextWrapping = TextWrapping.Wrap,
					Text = question.Question
				}
			};
			return expander;
		}

		#endregion

		private void btnCheckForUpdates_OnClick(object sender, RoutedEventArgs e)
		{
			// The update check runs synchronously on the UI thread under a wait cursor; setting
			// Cursor to null afterwards restores the inherited cursor.
			Cursor = Cursors.Wait;
			Faq.CheckForUpdate();
			LoadFaq();
			Cursor = null;
		}

		private void btnAskQuestion_Click(object sender, RoutedEventArgs e)
		{
			// The reply address and the question, joined by a line break, go to the log file's
			// reporting call as an exception labelled "Question"; the success message is shown
			// after that.
			LogFile.Default.WriteErrorToTelegram(new System.Exception(tbResponseEmail.Text + "\r\n" + tbQuestion.Text), "Question");
			Utils.ShowMessage(MelnoDex.Resources.MessageBoxQuestionSendCaption, MelnoDex.Resources.MessageBoxQuestionSendSuccess);
		}

		private void tbQuestion_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Sending is enabled only while the question holds something other than whitespace.
			btnAskQuestion.IsEnabled = tbQuestion.Text.Trim().Length > 0;
		}
	}
}
