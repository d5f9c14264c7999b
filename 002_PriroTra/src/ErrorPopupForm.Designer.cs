namespace PriroTra {

    /// <summary>
    /// An <see cref="ErrorPopupForm"/> is a <see cref="PopupForm"/> tailored to show error messages.
    /// </summary>
    public partial class ErrorPopupForm : PopupForm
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
            components = new System.ComponentModel.Container ();

            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Text = "ErrorPopupForm";
        }
    }
}
