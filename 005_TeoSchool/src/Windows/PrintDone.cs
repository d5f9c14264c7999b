namespace TeoSchool.Windows;

/// <summary>
/// Raised by PrintPreviewWindow once a print or a picture has been made.
/// </summary>
public delegate void PrintDone();
