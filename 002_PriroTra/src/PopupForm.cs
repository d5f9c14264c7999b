using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

using PriroTra.Win32;

namespace PriroTra {
    /// <summary>
    /// Represents the method that will allows to close the popup window.
    /// </summary>
    /// <param name="target">The object that rises the event. In this case always <see langword="null"/>.</param>
    internal delegate void CloseFormDelegate (object target);

    /// <summary>
    /// Represents the method that will allows to move the popup window to the next available space.
    /// </summary>
    /// <param name="target">The object that rises the event. In this case always <see langword="null"/>.</param>
    internal delegate void UpdateLocationDelegate (object target);

    /// <summary>
    /// Provides a base class to create and show a popup window.
    /// </summary>
    public abstract class PopupForm : Form {

        /// <summary>
        /// Width in pixels reserved at the right of the header for the time text; the caption gets
        /// the remaining width.
        /// </summary>
        private const int ClockDefaultWidth = 40;

        private const int WindowMargin = 5;
        private const int StringMargin = 2;


        /// <summary>
        /// Every constructed popup is added here and removed in Dispose; placement and reordering
        /// search this list, so it is shared by all popups on every thread.
        /// </summary>
        private static readonly List<PopupForm> ShownPopups = new List<PopupForm> ();

        private readonly string caption;
        private readonly string message;
        private readonly string time;

        private readonly System.Threading.Timer closeFormTimer;

        private bool mouseEntered;
        private double previouseOpacity;

        /// <summary>
        /// Location of the most recently placed popup, used as the starting point for the next one;
        /// null until the first Show.
        /// </summary>
        private static Point? lastPopupPosition = null;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Creates a new instance of a popup class deriving from PopupForm class.
        /// </summary>
        /// <param name="caption">The caption to show within the popup window's title.</param>
        /// <param name="message">The message to be shown within the popup window's body.</param>
        protected PopupForm (string caption, string message)
            : this (caption, message, DateTime.Now.ToString ("hh:mm", CultureInfo.CurrentCulture)) { }

        /// <summary>
        /// Creates a new instance of a popup class deriving from <see cref="PopupForm"/> class.
        /// </summary>
        /// <param name="caption">The caption to show within the popup window's title.</param>
        /// <param name="message">The message to be shown within the popup window's body.</param>
        /// <param name="time">The time to show within the popup window's header. Use the <see cref="TimeFont"/> and <see cref="TimeColor"/> properties to change the text appearance.</param>
        protected PopupForm (string caption, string message, string time) {
            this.caption = caption;
            this.message = message;
            this.time = time;

            InitializeComponent ();

            // The timer is created stopped and only started by Show, so a popup that is never
            // shown never closes by timeout.
            closeFormTimer = new System.Threading.Timer (CloseFormByTimeout, null, Timeout.Infinite, Timeout.Infinite);
            ShownPopups.Add (this);

            // The setting is a percentage, so the default 70 gives an Opacity of 0.7.
            Opacity = PopupSettings.Default.PopupFormOpacity / 100d;
        }

        /// <summary>
        /// Gets or sets the <see cref="PopupForm"/>'s title object.
        /// </summary>
        public Font CaptionFont { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="PopupForm"/>'s time object.
        /// </summary>
        public Font TimeFont { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="PopupForm"/>'s message object.
        /// </summary>
        public Font MessageFont { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="PopupForm"/>'s title color object.
        /// </summary>
        public Color? CaptionColor { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="PopupForm"/>'s time color object.
        /// </summary>
        public Color? TimeColor { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="PopupForm"/>'s message color object.
        /// </summary>
        public Color? MessageColor { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="PopupForm"/>'s background brush object.
        /// </summary>
        public Brush BackgroundBrush { get; set; }

        /// <summary>
        /// Gets or sets a boolean value to alway show this popup ignoring the normal timeout.
        /// </summary>
        public bool PopupAlwaysVisible { get; set; }

        /// <summary>
        /// Shows the popup using the default PopupFormSettings. Optionally closes the older window using a sliding or fading mode if is enabled in PopupFormSettings.
        /// </summary>
        new public void Show () {
            // The first popup ever shown starts at the configured corner; later ones continue from
            // the last placed position.
            if (!lastPopupPosition.HasValue) {
                lastPopupPosition = FirstPopupPosition;
            }

            // GetFormPosition steps one slot away only when another popup occupies the starting
            // point.
            Location = GetFormPosition (lastPopupPosition.Value);

            lastPopupPosition = Location;

            if (PopupSettings.Default.UseWindowSliding || PopupSettings.Default.UseWindowFading) {
                // AnimateWindow runs before base.Show so that the window appears through the
                // animation.
                NativeMethods.AnimateWindow (Handle, PopupSettings.Default.PopupsEffectShowTimeout, GetAnimatedFlags (true));
            }

            base.Show ();

            // The period equals the due time, so the callback repeats until CloseFormByTimeout
            // stops it.
            closeFormTimer.Change (PopupSettings.Default.PopupTimeout, PopupSettings.Default.PopupTimeout);
        }

        /// <summary>
        /// Close the popup using the default PopupFormSettings. Optionally closes the older using a sliding or fading mode if is enabled in PopupFormSettings.
        /// </summary>
        new public void Close () {
            if (PopupSettings.Default.UseWindowSliding || PopupSettings.Default.UseWindowFading) {
                NativeMethods.AnimateWindow (Handle, PopupSettings.Default.PopupsEffectHideTimeout, GetAnimatedFlags (false));
            }

            base.Close ();
        }

        /// <summary>
        /// Runs on a thread-pool thread; it returns early while the mouse is over the popup or when
        /// the popup must stay visible, and the periodic timer retries later.
        /// </summary>
        private void CloseFormByTimeout (object target) {
            if (mouseEntered || PopupAlwaysVisible) {
                return;
            }

            if (IsDisposed) {
                return;
            }

            // Stops further callbacks before closing, so Close is requested only once.
            closeFormTimer.Change (Timeout.Infinite, PopupSettings.Default.PopupTimeout);

            if (IsDisposed) {
                return;
            }

            try {
                if (InvokeRequired) {
                    // Re-enters this method on the UI thread, where InvokeRequired is false and
                    // Close runs.
                    Invoke (new CloseFormDelegate (CloseFormByTimeout), new[] { target });
                }
                else {
                    Close ();
                }
            }
            catch (ObjectDisposedException) {
            }
        }

        private void PopupForm_MouseClick (object sender, MouseEventArgs e) {
            if (e.Button != MouseButtons.Right) {
                return;
            }

            Close ();
        }

        /// <summary>
        /// Builds the AnimateWindow flags: slide direction is mirrored between showing and hiding
        /// and between left and right corners, so a popup enters from and leaves toward the same
        /// screen edge.
        /// </summary>
        private static AnimateWindowFlag GetAnimatedFlags (bool show) {
            AnimateWindowFlag flags = show ? AnimateWindowFlag.AwActivate : AnimateWindowFlag.AwHide;

            if (PopupSettings.Default.UseWindowFading) {
                flags |= AnimateWindowFlag.AwBlend;
            }

            if (PopupSettings.Default.UseWindowSliding) {
                flags |= AnimateWindowFlag.AwSlide;
            }

            if (PopupSettings.Default.PopupPosition == PopupPosition.LowerLeftCorner || PopupSettings.Default.PopupPosition == PopupPosition.UpperLeftCorner)
            {
                return flags | (show ? AnimateWindowFlag.AwHorPositive : AnimateWindowFlag.AwHorNegative);
            }

            return flags | (show ? AnimateWindowFlag.AwHorNegative : AnimateWindowFlag.AwHorPositive);
        }

        /// <summary>
        /// Recomputes this popup's slot from the first corner, stepping past slots occupied by
        /// other popups.
        /// </summary>
        private void SetFormPosition (object target = null) {
            Point position = GetFormPosition (FirstPopupPosition);

            while ((FindPopupAtPosition (position) ?? this) != this) {
                position = GetFormPosition (position);
            }

            // When called from a non-UI thread the Location is not changed.
            if (InvokeRequired) {
                return;
            }

            Location = position;

            lastPopupPosition = Location;
        }

        /// <summary>
        /// Gets the first position where popup window should be shown.
        /// </summary>
        /// <exception cref="InvalidOperationException">The <see cref="PopupPosition"/> is unknown.</exception>
        virtual protected Point FirstPopupPosition {
            // Depends on the current Width and Height, so it must be read after the size is final.
            get {
                switch (PopupSettings.Default.PopupPosition) {
                    case PopupPosition.UpperLeftCorner:
                        return new Point (0, 0);
                    case PopupPosition.LowerLeftCorner:
                        // WindowMargin keeps the popup 5 pixels clear of the working area's bottom
                        // edge.
                        return new Point (0, Screen.PrimaryScreen.WorkingArea.Bottom - Height - WindowMargin);
                    case PopupPosition.LowerRightCorner:
                        // With the default 292-pixel width on a 1920-pixel-wide working area, X is
                        // 1920 - 292 - 5 = 1623.
                        return new Point (Screen.PrimaryScreen.WorkingArea.Width - Width - WindowMargin, Screen.PrimaryScreen.WorkingArea.Bottom - Height - WindowMargin);
                    case PopupPosition.UpperRightCorner:
                        return new Point (Screen.PrimaryScreen.WorkingArea.Width - Width - WindowMargin, 0);
                    default:
                        throw new InvalidOperationException ("The specified PopupPosition is unknown.");
                }
            }
        }

        private void PopupForm_MouseEnter (object sender, EventArgs e) {
            // Saves the configured opacity so that MouseLeave can restore it after the popup is
            // shown fully opaque.
            previouseOpacity = Opacity;
            Opacity = 1;
            mouseEntered = true;
        }

        private void PopupForm_MouseLeave (object sender, EventArgs e) {
            mouseEntered = false;
            Opacity = previouseOpacity;
        }

        /// <summary>
        /// Returns lastPosition if it is free or held by this popup; otherwise returns one slot
        /// further along the layout direction.
        /// </summary>
        private Point GetFormPosition (Point lastPosition) {
            if (FindPopupAtPosition (lastPosition) == null || FindPopupAtPosition (lastPosition) == this) {
                return lastPosition;
            }

            Point position = new Point (lastPosition.X, lastPosition.Y);

            switch (PopupSettings.Default.PopupLayout) {
                case PopupLayout.Horizontal:
                    if (PopupSettings.Default.PopupPosition == PopupPosition.LowerRightCorner || PopupSettings.Default.PopupPosition == PopupPosition.UpperRightCorner) {
                        // Right-corner rows grow leftward by one width plus margin, e.g. 292 + 5 =
                        // 297 pixels.
                        position.X -= Width + WindowMargin;
                    }
                    else {
                        position.X += Width + WindowMargin;
                    }
                    break;
                case PopupLayout.Vertical:
                    if (PopupSettings.Default.PopupPosition == PopupPosition.LowerLeftCorner || PopupSettings.Default.PopupPosition == PopupPosition.LowerRightCorner) {
                        // Bottom-corner columns grow upward by one height plus margin.
                        position.Y -= Height + WindowMargin;
                    }
                    else {
                        position.Y += Height + WindowMargin;
                    }
                    break;
            }

            return position;
        }

        /// <summary>
        /// Popups under the mouse keep their place so they do not move while the user is pointing
        /// at them.
        /// </summary>
        private static void ReorderPopups () {
            for (int i = 0; i < ShownPopups.Count; i++) {
                PopupForm popup = ShownPopups[i];

                if (popup.mouseEntered) {
                    continue;
                }

                popup.SetFormPosition ();
            }
        }

        /// <summary>
        /// A popup counts as occupying the slot when its top-left corner lies inside a rectangle of
        /// this popup's size at location; the first match in list order is returned.
        /// </summary>
        private PopupForm FindPopupAtPosition (Point location) {
            Rectangle current = new Rectangle (location, Size);

            foreach (PopupForm popup in ShownPopups) {
                if (current.Contains (popup.Location)) {
                    return popup;
                }
            }

            return null;
        }

        /// <summary>
        /// Raises the Paint event.
        /// </summary>
        /// <param name="e">A <see cref="PaintEventArgs"/> containing the event data.</param>
        protected override void OnPaint (PaintEventArgs e) {
            base.OnPaint (e);

            // Falls back to a solid fill of BackColor when no brush is set.
            e.Graphics.FillRectangle (BackgroundBrush ?? new SolidBrush(BackColor), new Rectangle (0, 0, Width, Height));

            DrawString (caption, e.Graphics, CaptionFont ?? Font, CaptionColor ?? ForeColor, 0, 0, Width - ClockDefaultWidth);
            DrawString (time, e.Graphics, TimeFont ?? Font, TimeColor ?? ForeColor, Width - ClockDefaultWidth, 0, ClockDefaultWidth);
            // The message starts below a header two caption-font lines tall and fills the rest of
            // the height.
            DrawString (message, e.Graphics, MessageFont ?? Font, MessageColor ?? ForeColor, 0, (CaptionFont ?? Font).Height * 2, Width, Height - (CaptionFont ?? Font).Height * 2);

            // The border is drawn last, over the text, 1 pixel inside the form edges.
            e.Graphics.DrawRectangle (new Pen (PopupSettings.Default.PopupBorderColor), new Rectangle (0, 0, Width - 1, Height - 1));
        }

        private static void DrawString (string text, Graphics graphics, Font font, Color foreColor, int x, int y, int width) {
            // Without an explicit height the text area is two lines of the given font.
            DrawString (text, graphics, font, foreColor, x, y, width, font.Height * 2);
        }

        private static void DrawString (string text, Graphics graphics, Font font, Color foreColor, int x, int y, int width, int height) {
            StringFormat stringFormat = new StringFormat {
                LineAlignment = StringAlignment.Center
            };

            // The margin shifts the origin and shrinks the size by 2 pixels each.
            RectangleF captionRectangle = new RectangleF (x + StringMargin, y + StringMargin, width - StringMargin, height - StringMargin);

            graphics.DrawString (text, font, new SolidBrush (foreColor), captionRectangle, stringFormat);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"><see langword="true"/> if managed resources should be disposed; otherwise, <see langword="false"/>.</param>
        protected override void Dispose (bool disposing) {
            if (disposing && (components != null))
                components.Dispose ();

            // Removal happens before reordering so that this popup's slot counts as free.
            ShownPopups.Remove (this);

            if (PopupSettings.Default.ReorderPopups) {
                ReorderPopups ();
            }

            // Stops the timeout callback from firing on a disposed form.
            closeFormTimer.Dispose ();

            base.Dispose (disposing);
        }


        private void InitializeComponent ()
        {
            SuspendLayout ();
            // 
            // PopupForm
            // 
            AutoScaleDimensions = new SizeF (6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.Control;
            BackgroundImageLayout = ImageLayout.None;
            CausesValidation = false;
            ClientSize = new Size (292, 93);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.None;
            ImeMode = ImeMode.Off;
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PopupForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "PopupForm";
            // TopMost and no taskbar entry keep the popup above other windows without adding a
            // taskbar button.
            TopMost = true;
            MouseClick += PopupForm_MouseClick;
            MouseEnter += PopupForm_MouseEnter;
            MouseLeave += PopupForm_MouseLeave;
            ResumeLayout (false);
        }
    }
}
