/*
 * About window that shows the current application, core and FAQ versions, and builds one
 * collapsible entry per release from updates.xml in the settings folder. The constructor fills the
 * list directly, while ReloadChangesInformation lets other code rebuild it through the window's
 * dispatcher.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using MelnoDex.Common;
using MelnoDex.UIControls;
using System.Windows.Input;

namespace MelnoDex.Update
{
	/// <summary>
	/// Логика взаимодействия для AboutWindow.xaml
	/// </summary>
	public partial class AboutWindow : UserPosWindow
	{
		/// <summary>
		/// Set by every constructor call, so it refers to the most recently created window.
		/// </summary>
		public static AboutWindow CurrentAboutWindow { get; set; }

		public AboutWindow()
		{
			this.InitializeComponent();
			CurrentAboutWindow = this;

			tbApplicationVersion.Text = ApplicationUpdater.CurrentVersion.ApplicationVersion;
			tbCoreVersion.Text = ApplicationUpdater.CurrentVersion.CoreVersion;
			tbFaqVersion.Text = ApplicationUpdater.CurrentVersion.FaqVersion;
			ReloadInformation(null, null);
		}

		private void btnCheckForUpdates_OnClick(object sender, RoutedEventArgs e)
		{
			this.Cursor = Cursors.Wait;
			Faq.CheckForUpdate();
			this.Cursor = null;
		}

		public void ReloadChangesInformation()
		{
			// Dispatcher.Invoke runs the rebuild synchronously on the window's UI thread, so
			// callers on other threads can use it.
			Dispatcher.Invoke(new EventHandler(ReloadInformation), this, new EventArgs());
		}

		private void ReloadInformation(object source, EventArgs e)
		{
			// Cleared before loading, so a missing or malformed file leaves the panel empty.
			panelChanges.Children.Clear();
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(Utils.GetFullSettingsPath("updates.xml"));
			}
			catch(XmlException)
			{
				return;
			}
			catch(FileNotFoundException)
			{
				return;
			}

			if (doc.DocumentElement == null)
			{
				return;
			}
			// Only the first valid entry starts expanded; entries lacking Version or Info are
			// skipped and do not consume the flag.
			bool firstIsExpanded = true;
			foreach(XmlNode updateNode in doc.DocumentElement)
			{
				if (updateNode["Version"] == null || updateNode["Info"] == null)
				{
					continue;
				}
				AddExpander(updateNode["Version"].InnerText, updateNode["Info"].InnerText, firstIsExpanded);
				firstIsExpanded = false;
			}
		}

		private void AddExpander(string version, string info, bool expanded)
		{
			Expander expander = new Expander()
			{
				Header = version,
				IsExpanded = expanded,
				Cursor = Cursors.Hand,
				Content = new Border
				{
					Child = new TextBlock
					{
						TextWrapping = TextWrapping.WrapWithOverflow,
						Text = info
					}
				}
			};
			panelChanges.Children.Add(expander);
		}
	}
}
