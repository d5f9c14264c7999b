/*
 * Builds a small window with three buttons that open PriroTra's info popup, error popup and
 * settings form, and opens the same three once, without a click, when the window first appears.
 * NewButton turns each action into a click handler.
 */
using System;
using System.Windows.Forms;
using PriroTra;

namespace PriroTraExample {
    /// <summary>
    /// Shows PriroTra's popups and its settings form: once at start, and again from the buttons.
    /// </summary>
    internal static class Program {

        [STAThread]
        private static void Main () {
            Application.EnableVisualStyles ();

            Form form = new Form { Text = "PriroTra example", Width = 320, Height = 140 };
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
            panel.Controls.Add (NewButton ("Info popup", ShowInfo));
            panel.Controls.Add (NewButton ("Error popup", () => PopupManager.ShowErrorPopup ("Right-click to close this popup.")));
            panel.Controls.Add (NewButton ("Settings", PopupManager.ShowSetupPopupForm));
            form.Controls.Add (panel);

            // Shown is raised after the form is first displayed, so the start-up popups open over
            // a visible window and inside the running message loop.
            form.Shown += (sender, e) => {
                ShowInfo ();
                PopupManager.ShowErrorPopup ("Right-click to close this popup.");
                PopupManager.ShowSetupPopupForm ();
            };

            Application.Run (form);
        }

        private static void ShowInfo () {
            // The third argument runs when this popup is clicked and opens a second info popup.
            PopupManager.ShowInfoPopup ("PriroTra", "Click this popup.", (sender, e) => PopupManager.ShowInfoPopup ("The popup was clicked."));
        }

        private static Button NewButton (string text, Action action) {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += (sender, e) => action ();
            return button;
        }
    }
}
