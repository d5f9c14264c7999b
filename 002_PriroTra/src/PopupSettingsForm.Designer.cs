namespace PriroTra {

    /// <summary>
    /// A <see cref="PopupSettingsForm"/> edits the preferences of <see cref="PopupSettings.Default"/>.
    /// </summary>
    partial class PopupSettingsForm
    {

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"><see langword="true"/> if managed resources should be disposed; otherwise, <see langword="false"/>.</param>
        protected override void Dispose (bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose ();

            base.Dispose (disposing);
        }

        private void InitializeComponent ()
        {
            label1 = new System.Windows.Forms.Label ();
            label2 = new System.Windows.Forms.Label ();
            label3 = new System.Windows.Forms.Label ();
            label4 = new System.Windows.Forms.Label ();
            label5 = new System.Windows.Forms.Label ();
            label6 = new System.Windows.Forms.Label ();
            label7 = new System.Windows.Forms.Label ();
            numPopupTimeout = new System.Windows.Forms.NumericUpDown ();
            cbPopupPosition = new System.Windows.Forms.ComboBox ();
            cbPopupLayout = new System.Windows.Forms.ComboBox ();
            btnPopupBorderColor = new System.Windows.Forms.Button ();
            chkUseWindowSliding = new System.Windows.Forms.CheckBox ();
            chkUseWindowFading = new System.Windows.Forms.CheckBox ();
            chkReorderPopups = new System.Windows.Forms.CheckBox ();
            numPopupsEffectShowTimeout = new System.Windows.Forms.NumericUpDown ();
            numPopupsEffectHideTimeout = new System.Windows.Forms.NumericUpDown ();
            numPopupFormOpacity = new System.Windows.Forms.NumericUpDown ();
            btnOk = new System.Windows.Forms.Button ();
            btnCancel = new System.Windows.Forms.Button ();
            ((System.ComponentModel.ISupportInitialize) numPopupTimeout).BeginInit ();
            ((System.ComponentModel.ISupportInitialize) numPopupsEffectShowTimeout).BeginInit ();
            ((System.ComponentModel.ISupportInitialize) numPopupsEffectHideTimeout).BeginInit ();
            ((System.ComponentModel.ISupportInitialize) numPopupFormOpacity).BeginInit ();
            SuspendLayout ();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point (12, 15);
            label1.Name = "label1";
            label1.Text = "Popup timeout (ms):";
            // 
            // numPopupTimeout
            // 
            numPopupTimeout.Maximum = 600000;
            numPopupTimeout.Location = new System.Drawing.Point (140, 12);
            numPopupTimeout.Name = "numPopupTimeout";
            numPopupTimeout.Size = new System.Drawing.Size (140, 21);
            numPopupTimeout.TabIndex = 0;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point (12, 42);
            label2.Name = "label2";
            label2.Text = "Position:";
            // 
            // cbPopupPosition
            // 
            cbPopupPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cbPopupPosition.Items.AddRange (new object[] { PopupPosition.UpperLeftCorner, PopupPosition.LowerLeftCorner, PopupPosition.UpperRightCorner, PopupPosition.LowerRightCorner });
            cbPopupPosition.Location = new System.Drawing.Point (140, 39);
            cbPopupPosition.Name = "cbPopupPosition";
            cbPopupPosition.Size = new System.Drawing.Size (140, 21);
            cbPopupPosition.TabIndex = 1;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point (12, 69);
            label3.Name = "label3";
            label3.Text = "Layout:";
            // 
            // cbPopupLayout
            // 
            cbPopupLayout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cbPopupLayout.Items.AddRange (new object[] { PopupLayout.Horizontal, PopupLayout.Vertical });
            cbPopupLayout.Location = new System.Drawing.Point (140, 66);
            cbPopupLayout.Name = "cbPopupLayout";
            cbPopupLayout.Size = new System.Drawing.Size (140, 21);
            cbPopupLayout.TabIndex = 2;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point (12, 96);
            label4.Name = "label4";
            label4.Text = "Border color:";
            // 
            // btnPopupBorderColor
            // 
            btnPopupBorderColor.Location = new System.Drawing.Point (140, 93);
            btnPopupBorderColor.Name = "btnPopupBorderColor";
            btnPopupBorderColor.Size = new System.Drawing.Size (140, 21);
            btnPopupBorderColor.Click += btnPopupBorderColor_Click;
            btnPopupBorderColor.TabIndex = 3;
            // 
            // chkUseWindowSliding
            // 
            chkUseWindowSliding.AutoSize = true;
            chkUseWindowSliding.Location = new System.Drawing.Point (12, 120);
            chkUseWindowSliding.Name = "chkUseWindowSliding";
            chkUseWindowSliding.Text = "Use window sliding";
            chkUseWindowSliding.TabIndex = 4;
            // 
            // chkUseWindowFading
            // 
            chkUseWindowFading.AutoSize = true;
            chkUseWindowFading.Location = new System.Drawing.Point (12, 147);
            chkUseWindowFading.Name = "chkUseWindowFading";
            chkUseWindowFading.Text = "Use window fading";
            chkUseWindowFading.TabIndex = 5;
            // 
            // chkReorderPopups
            // 
            chkReorderPopups.AutoSize = true;
            chkReorderPopups.Location = new System.Drawing.Point (12, 174);
            chkReorderPopups.Name = "chkReorderPopups";
            chkReorderPopups.Text = "Reorder popups";
            chkReorderPopups.TabIndex = 6;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point (12, 204);
            label5.Name = "label5";
            label5.Text = "Show effect (ms):";
            // 
            // numPopupsEffectShowTimeout
            // 
            numPopupsEffectShowTimeout.Maximum = 10000;
            numPopupsEffectShowTimeout.Location = new System.Drawing.Point (140, 201);
            numPopupsEffectShowTimeout.Name = "numPopupsEffectShowTimeout";
            numPopupsEffectShowTimeout.Size = new System.Drawing.Size (140, 21);
            numPopupsEffectShowTimeout.TabIndex = 7;
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point (12, 231);
            label6.Name = "label6";
            label6.Text = "Hide effect (ms):";
            // 
            // numPopupsEffectHideTimeout
            // 
            numPopupsEffectHideTimeout.Maximum = 10000;
            numPopupsEffectHideTimeout.Location = new System.Drawing.Point (140, 228);
            numPopupsEffectHideTimeout.Name = "numPopupsEffectHideTimeout";
            numPopupsEffectHideTimeout.Size = new System.Drawing.Size (140, 21);
            numPopupsEffectHideTimeout.TabIndex = 8;
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new System.Drawing.Point (12, 258);
            label7.Name = "label7";
            label7.Text = "Opacity (%):";
            // 
            // numPopupFormOpacity
            // 
            numPopupFormOpacity.Maximum = 100;
            numPopupFormOpacity.Location = new System.Drawing.Point (140, 255);
            numPopupFormOpacity.Name = "numPopupFormOpacity";
            numPopupFormOpacity.Size = new System.Drawing.Size (140, 21);
            numPopupFormOpacity.TabIndex = 9;
            // 
            // btnOk
            // 
            btnOk.Location = new System.Drawing.Point (124, 290);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size (75, 23);
            btnOk.TabIndex = 10;
            btnOk.Text = "OK";
            btnOk.Click += btnOk_Click;
            // 
            // btnCancel
            // 
            btnCancel.Location = new System.Drawing.Point (205, 290);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size (75, 23);
            btnCancel.TabIndex = 11;
            btnCancel.Text = "Cancel";
            btnCancel.Click += btnCancel_Click;
            // 
            // PopupSettingsForm
            // 
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            AutoScaleDimensions = new System.Drawing.SizeF (6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size (292, 325);
            Controls.AddRange (new System.Windows.Forms.Control[] { label1, label2, label3, label4, label5, label6, label7, numPopupTimeout, cbPopupPosition, cbPopupLayout, btnPopupBorderColor, chkUseWindowSliding, chkUseWindowFading, chkReorderPopups, numPopupsEffectShowTimeout, numPopupsEffectHideTimeout, numPopupFormOpacity, btnOk, btnCancel });
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PopupSettingsForm";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Popup settings";
            ((System.ComponentModel.ISupportInitialize) numPopupTimeout).EndInit ();
            ((System.ComponentModel.ISupportInitialize) numPopupsEffectShowTimeout).EndInit ();
            ((System.ComponentModel.ISupportInitialize) numPopupsEffectHideTimeout).EndInit ();
            ((System.ComponentModel.ISupportInitialize) numPopupFormOpacity).EndInit ();
            ResumeLayout (false);
            PerformLayout ();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.NumericUpDown numPopupTimeout;
        private System.Windows.Forms.ComboBox cbPopupPosition;
        private System.Windows.Forms.ComboBox cbPopupLayout;
        private System.Windows.Forms.Button btnPopupBorderColor;
        private System.Windows.Forms.CheckBox chkUseWindowSliding;
        private System.Windows.Forms.CheckBox chkUseWindowFading;
        private System.Windows.Forms.CheckBox chkReorderPopups;
        private System.Windows.Forms.NumericUpDown numPopupsEffectShowTimeout;
        private System.Windows.Forms.NumericUpDown numPopupsEffectHideTimeout;
        private System.Windows.Forms.NumericUpDown numPopupFormOpacity;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
    }
}
