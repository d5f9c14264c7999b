namespace TeoSchool.UIControls
{
	/// <summary>
	/// A view that PrintPreviewWindow can print on paper or save as a picture.
	/// </summary>
	public interface IPrintableControl
	{
		void PrepareForPrint();

		bool PrintMultiplePages();

		bool PrintToImageFile();
	}
}
