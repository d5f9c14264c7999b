using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MelnoDex.UIControls
{
	/// <summary>
	/// A text box with a MoreButton beside it that offers a list of values to put into the box.
	/// </summary>
	public class TextBoxWithValues : DockPanel
	{
		private readonly TextBox textBox;
		private readonly ContextMenu valuesMenu = new ContextMenu();
		private List<string> source;
		private bool autoUpdateSource;

		public TextBoxWithValues()
		{
			var moreButton = new MoreButton { ContextMenu = valuesMenu };
			SetDock(moreButton, Dock.Right);
			// The inner box carries this control in its Tag, so TextChanged handlers reach it
			// from the sender.
			textBox = new TextBox { Tag = this };
			textBox.LostFocus += TextBox_LostFocus;
			valuesMenu.Opened += ValuesMenu_Opened;
			Children.Add(moreButton);
			Children.Add(textBox);
		}

		/// <summary>
		/// TextChanged of the inner TextBox, which is the sender.
		/// </summary>
		public event TextChangedEventHandler TextChanged
		{
			add { textBox.TextChanged += value; }
			remove { textBox.TextChanged -= value; }
		}

		public string Text
		{
			get { return textBox.Text; }
			set { textBox.Text = value; }
		}

		/// <summary>
		/// Style of the inner TextBox.
		/// </summary>
		public Style TextBoxStyle
		{
			get { return textBox.Style; }
			set { textBox.Style = value; }
		}

		public void InitSource(List<string> values)
		{
			source = values;
			autoUpdateSource = false;
		}

		/// <summary>
		/// Like InitSource, and each new value the user enters is added to the list.
		/// </summary>
		public void InitAutoUpdateSource(List<string> values)
		{
			source = values;
			autoUpdateSource = true;
		}

		private void ValuesMenu_Opened(object sender, RoutedEventArgs e)
		{
			// The menu is built on opening, so it shows values added since the last time.
			valuesMenu.Items.Clear();
			if (source == null) return;
			foreach (var value in source)
			{
				var item = new MenuItem { Header = new TextBlock { Text = value } };
				item.Click += (s, args) => Text = value;
				valuesMenu.Items.Add(item);
			}
		}

		private void TextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			if (autoUpdateSource && source != null && !string.IsNullOrWhiteSpace(Text) && !source.Contains(Text))
				source.Add(Text);
		}
	}
}
