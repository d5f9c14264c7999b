using System.Windows;

namespace MelnoDex
{
	/// <summary>
	/// An object that shows itself as a button in a StackPanel (ControlUtils.UpdateStackPanelItems).
	/// </summary>
	public interface ICreateButtonFromObject
	{
		/// <summary>
		/// The button for this object, or null to leave it out.
		/// </summary>
		UIElement CreateButton();
	}
}
