/*
 * A button showing the More image with a localized tooltip. Each click opens its attached context
 * menu just below the button; if no menu is assigned, only the base click behaviour runs.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace MelnoDex.UIControls
{
	public class MoreButton : Button
	{
		public MoreButton()
		{
			Content = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/MelnoDex;component/Resources/ImageMore.png")), 
				ToolTip = MelnoDex.Resources.Button_More };
		}

		protected override void OnClick()
		{
			base.OnClick();
			if (ContextMenu == null)
				return;

			ContextMenu.IsEnabled = true;
			ContextMenu.PlacementTarget = this;
			ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
			ContextMenu.IsOpen = true;
		}
	}
}
