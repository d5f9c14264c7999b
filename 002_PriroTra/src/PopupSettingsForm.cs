using System;
using System.Windows.Forms;

namespace PriroTra {
    /// <summary>
    /// A <see cref="PopupSettingsForm"/> edits the preferences of <see cref="PopupSettings.Default"/>.
    /// </summary>
    public partial class PopupSettingsForm : Form {

        /// <summary>
        /// Creates a new instance of the <see cref="PopupSettingsForm"/> class showing the current preferences.
        /// </summary>
        public PopupSettingsForm () {
            InitializeComponent ();

            PopupSettings settings = PopupSettings.Default;
            numPopupTimeout.Value = settings.PopupTimeout;
            cbPopupPosition.SelectedItem = settings.PopupPosition;
            cbPopupLayout.SelectedItem = settings.PopupLayout;
            btnPopupBorderColor.BackColor = settings.PopupBorderColor;
            chkUseWindowSliding.Checked = settings.UseWindowSliding;
            chkUseWindowFading.Checked = settings.UseWindowFading;
            chkReorderPopups.Checked = settings.ReorderPopups;
            numPopupsEffectShowTimeout.Value = settings.PopupsEffectShowTimeout;
            numPopupsEffectHideTimeout.Value = settings.PopupsEffectHideTimeout;
            numPopupFormOpacity.Value = settings.PopupFormOpacity;
        }

        private void btnPopupBorderColor_Click (object sender, EventArgs e) {
            using (ColorDialog dialog = new ColorDialog { Color = btnPopupBorderColor.BackColor }) {
                if (dialog.ShowDialog (this) == DialogResult.OK) {
                    btnPopupBorderColor.BackColor = dialog.Color;
                }
            }
        }

        /// <summary>
        /// Applies the edited values to <see cref="PopupSettings.Default"/> and saves them.
        /// </summary>
        private void btnOk_Click (object sender, EventArgs e) {
            PopupSettings settings = PopupSettings.Default;
            settings.PopupTimeout = (int) numPopupTimeout.Value;
            settings.PopupPosition = (PopupPosition) cbPopupPosition.SelectedItem;
            settings.PopupLayout = (PopupLayout) cbPopupLayout.SelectedItem;
            settings.PopupBorderColor = btnPopupBorderColor.BackColor;
            settings.UseWindowSliding = chkUseWindowSliding.Checked;
            settings.UseWindowFading = chkUseWindowFading.Checked;
            settings.ReorderPopups = chkReorderPopups.Checked;
            settings.PopupsEffectShowTimeout = (int) numPopupsEffectShowTimeout.Value;
            settings.PopupsEffectHideTimeout = (int) numPopupsEffectHideTimeout.Value;
            settings.PopupFormOpacity = (int) numPopupFormOpacity.Value;
            settings.Save ();

            Close ();
        }

        private void btnCancel_Click (object sender, EventArgs e) {
            Close ();
        }
    }
}
