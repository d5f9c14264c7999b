namespace PriroTra {

    /// <summary>
    /// Represents the information to show in a popup window.
    /// </summary>
    public class PopupInfo {

        /// <summary>
        /// Creates a new instance of the <see cref="PopupInfo"/> class using the specified parameters.
        /// </summary>
        /// <param name="caption">The text to show as a caption header in a popup window.</param>
        /// <param name="message">The text shown as the popup window's message.</param>
        public PopupInfo (string caption, string message) {
            // Values are stored as given; null is not replaced with a default caption here.
            Caption = caption;
            Message = message;
        }

        /// <summary>
        /// Gets or sets the text to show as a caption header in a popup window.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Gets or sets the text to show as the popup window's message.
        /// </summary>
        public string Message { get; set; }
    }
}
