using System;

namespace PriroTra {

    /// <summary>
    /// Helps you to show popups info.
    /// </summary>
    public static class PopupManager {

        /// <summary>
        /// Show the specified info inside a popup window.
        /// </summary>
        /// <param name="message">The message that the new popup should show.</param>
        public static void ShowInfoPopup (string message) {
            ShowInfoPopup (null, message);
        }

        /// <summary>
        /// Show the specified info inside a popup window.
        /// </summary>
        /// <param name="caption">The caption that the new popup should show. If <see langword="null"/> is specified the standard <em>Information</em> caption is shown.</param>
        /// <param name="message">The message that the new popup should show.</param>
        public static void ShowInfoPopup (string caption, string message) {
            ShowInfoPopup (caption, message, null);
        }

        /// <summary>
        /// Show the specified info inside a popup window.
        /// </summary>
        /// <param name="caption">The caption that the new popup should show.</param>
        /// <param name="message">The message that the new popup should show.</param>
        /// <param name="onClickEvent">The <see cref="EventHandler"/> to execute when the user clicks on the popup window.</param>
        public static void ShowInfoPopup (string caption, string message, EventHandler onClickEvent) {
            MessagePopupForm popup = new MessagePopupForm (caption, message);

            if (onClickEvent != null) {
                // The handler is attached to the form's Click event, which also fires for
                // right-clicks that close the popup.
                popup.Click += onClickEvent;
            }

            // The new Show places the popup and starts its timeout; Form.Show alone would do
            // neither.
            popup.Show ();
        }

        /// <summary>
        /// Shows the specified error inside a new popup window.
        /// </summary>
        /// <param name="message">The message that the new popup should show.</param>
        public static void ShowErrorPopup (string message) {
            ShowErrorPopup (null, message);
        }

        /// <summary>
        /// Show the specified error inside a popup window.
        /// </summary>
        /// <param name="caption">The caption that the new popup should show. If <see langword="null"/> is specified the standard <em>Error</em> caption is shown.</param>
        /// <param name="message">The message that the new popup should show.</param>
        public static void ShowErrorPopup (string caption, string message) {
            // Error popups stay until right-clicked because ErrorPopupForm sets
            // PopupAlwaysVisible.
            ErrorPopupForm popup = new ErrorPopupForm (caption, message);

            popup.Show ();
        }

        /// <summary>
        /// Shows the configuration window.
        /// </summary>
        public static void ShowSetupPopupForm () {
            PopupSettingsForm setup = new PopupSettingsForm ();
            setup.Show ();
        }

    }
}
