using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PriroTra.Win32;

namespace PriroTra {
    /// <summary>
    /// An <see cref="MessagePopupForm"/> is a <see cref="PopupForm"/> tailored to show information messages.
    /// </summary>
    public partial class MessagePopupForm : PopupForm {

        /// <summary>
        /// Creates a new instance of the <see cref="MessagePopupForm"/> class using the specified message and default settings.
        /// </summary>
        /// <param name="message">A string containing a text to show within the popup message.</param>
        public MessagePopupForm (string message)
            : this (null, message) { }

        /// <summary>
        /// Creates a new instance of the <see cref="MessagePopupForm"/> class using the specified caption and message.
        /// </summary>
        /// <param name="caption">A <see cref="string"/> containing a text to show within the title. If <see langword="null"/> is specified the standard <em>Information</em> caption is shown.</param>
        /// <param name="message">A string containing a text to show within the popup message.</param>
        public MessagePopupForm (string caption, string message)
            : base (caption ?? "Information", message) {
            // The designer step runs first so that the preferences set next are not overwritten by
            // designer defaults.
            InitializeComponent ();
            SetupPopupFormPreferences ();
        }

        private void SetupPopupFormPreferences () {
            // Caption and time share one bold Font instance derived from the form's current font.
            TimeFont = CaptionFont = new Font (Font, FontStyle.Bold);
            BackColor = Color.FromArgb (190, 210, 255);

            Color from = Color.FromArgb (190, 210, 255);
            Color to = Color.FromArgb (230, 250, 255);
            // The gradient rectangle uses the Height current at this point, which is the base
            // designer height because this class does not change it.
            BackgroundBrush = new LinearGradientBrush (new Rectangle (0, 0, 1, Height), from, to, LinearGradientMode.Vertical);
        }

    }
}
