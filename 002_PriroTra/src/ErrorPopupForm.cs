using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PriroTra.Win32;

namespace PriroTra {
    /// <summary>
    /// An <see cref="ErrorPopupForm"/> is a <see cref="PopupForm"/> tailored to show error messages.
    /// </summary>
    public partial class ErrorPopupForm : PopupForm {

        /// <summary>
        /// Creates a new instance of the <see cref="ErrorPopupForm"/> class using the specified exception and default settings.
        /// </summary>
        /// <param name="ex">An exception to show as error message.</param>
        public ErrorPopupForm (Exception ex)
            : this (ex.Message) { }

        /// <summary>
        /// Creates a new instance of the <see cref="ErrorPopupForm"/> class using the specified error message and default settings.
        /// </summary>
        /// <param name="message">A string containing a text to show within the popup error message.</param>
        public ErrorPopupForm (string message)
            : this (null, message) { }

        /// <summary>
        /// Creates a new instance of the <see cref="ErrorPopupForm"/> class using the specified caption and message.
        /// </summary>
        /// <param name="caption">A <see cref="string"/> containing a text to show within the title. If <see langword="null"/> is specified the standard <em>Error</em> caption is shown.</param>
        /// <param name="message">A string containing a text to show within the popup error message.</param>
        public ErrorPopupForm (string caption, string message)
            : base (caption ?? "Error", message) {
            // The designer step runs first so that the preferences set next are not overwritten by
            // designer defaults.
            InitializeComponent ();
            SetupPopupFormPreferences ();
        }

        /// <summary>
        /// Error popups ignore the close timeout, so they stay until the user right-clicks them.
        /// </summary>
        private void SetupPopupFormPreferences () {
            PopupAlwaysVisible = true;

            Height = 50;

            // Caption and time share one bold Font instance derived from the form's current font.
            TimeFont = CaptionFont = new Font (Font, FontStyle.Bold);
            BackColor = Color.FromArgb (255, 50, 50);

            Color from = Color.FromArgb (255, 50, 50);
            Color to = Color.FromArgb (255, 210, 230);
            // The brush rectangle is 1 pixel wide and Height tall, so the vertical gradient spans
            // exactly the 50-pixel form height; a later height change would make the gradient
            // repeat.
            BackgroundBrush = new LinearGradientBrush (new Rectangle (0, 0, 1, Height), from, to, LinearGradientMode.Vertical);
        }

    }
}
