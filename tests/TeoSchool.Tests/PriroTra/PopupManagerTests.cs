/*
 * Exercises PriroTra's PopupManager with real WinForms windows. It covers an info popup closing on
 * its timeout while an error popup stays, where successive popups are placed for each corner and
 * layout, how they reorder after one closes, and the OK and Cancel buttons of the settings form.
 * The constructor copies a fresh PopupSettings' public property values onto PopupSettings.Default,
 * so each test starts from defaults. Dispose closes every open form and pumps messages once.
 * Timers only fire while messages are pumped, so tests wait with PumpUntil rather than sleeping.
 */
namespace TeoSchool.Tests.PriroTra
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;
    using global::PriroTra;
    using Xunit;

    /// <summary>
    /// PopupManager's popups and settings form under Xvfb, with stubs/libuser32.so standing in for
    /// user32 (AnimateWindow). The settings file goes to a fresh XDG_CONFIG_HOME for each test.
    /// </summary>
    public class PopupManagerTests : IDisposable
    {
        public PopupManagerTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", StubServer.TempDir());
            var defaults = new PopupSettings();
            // Values are copied onto the existing Default instance rather than replacing it, which
            // assumes every public instance property has a setter.
            foreach (var property in typeof(PopupSettings).GetProperties(BindingFlags.Public | BindingFlags.Instance))
                property.SetValue(PopupSettings.Default, property.GetValue(defaults));
        }

        public void Dispose()
        {
            // ToList takes a snapshot first, because closing a form removes it from
            // Application.OpenForms.
            foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                form.Close();
            Application.DoEvents();
        }

        /// <summary>
        /// Lists the open popups in the order they were opened; it is read afresh each time because
        /// forms close in between.
        /// </summary>
        private static List<PopupForm> Popups => Application.OpenForms.OfType<PopupForm>().ToList();

        /// <summary>Runs the message loop until the condition holds or five seconds pass.</summary>
        private static bool PumpUntil(Func<bool> condition)
        {
            // Pumps messages every 20 ms; the check after the loop gives one last look when the
            // five seconds run out.
            for (var end = DateTime.Now.AddSeconds(5); DateTime.Now < end; Thread.Sleep(20))
            {
                Application.DoEvents();
                if (condition())
                    return true;
            }
            return condition();
        }

        [Fact]
        public void InfoPopupClosesAfterTimeoutErrorPopupStays()
        {
            PopupSettings.Default.PopupTimeout = 300;

            PopupManager.ShowInfoPopup("Caption", "Info");
            PopupManager.ShowErrorPopup("Error");

            Assert.Equal(new[] { typeof(MessagePopupForm), typeof(ErrorPopupForm) }, Popups.Select(p => p.GetType()));
            Assert.True(Popups.All(p => p.Visible));
            // With the 300 ms timeout, the info popup is expected to close well within the
            // five-second pump.
            Assert.True(PumpUntil(() => !Popups.OfType<MessagePopupForm>().Any()));
            // PumpUntil returning false after the full five seconds shows that the error popup has
            // no timeout.
            Assert.False(PumpUntil(() => Popups.Count == 0));
            Assert.IsType<ErrorPopupForm>(Assert.Single(Popups));
        }

        [Theory]
        [InlineData(PopupPosition.LowerRightCorner, PopupLayout.Vertical, 0, -1)]
        [InlineData(PopupPosition.UpperLeftCorner, PopupLayout.Vertical, 0, 1)]
        [InlineData(PopupPosition.UpperRightCorner, PopupLayout.Horizontal, -1, 0)]
        [InlineData(PopupPosition.LowerLeftCorner, PopupLayout.Horizontal, 1, 0)]
        public void NextPopupTakesNextSlotAndClosingReorders(PopupPosition position, PopupLayout layout, int dx, int dy)
        {
            PopupSettings.Default.PopupPosition = position;
            PopupSettings.Default.PopupLayout = layout;

            PopupManager.ShowInfoPopup("first");
            PopupManager.ShowInfoPopup("second");
            PopupForm first = Popups[0], second = Popups[1];
            // One step is a popup size plus a 5-pixel gap, signed by corner and layout. For
            // example, lower right with vertical layout gives dx 0 and dy -1, so the second popup
            // sits Height+5 above the first.
            var step = new Size(dx * (first.Width + 5), dy * (first.Height + 5));
            Assert.Equal(first.Location + step, second.Location);

            // Closing the first popup is expected to move the second into the corner slot;
            // ReorderPopups is on by default, as the settings test shows.
            first.Close();
            var area = Screen.PrimaryScreen.WorkingArea;
            // A left corner has x 0 and a right corner has x area.Width minus the width minus 5; a
            // top corner has y 0 and a bottom corner has y area.Bottom minus the height minus 5.
            // For example, a 300-pixel popup in a 1024-pixel-wide area sits at x 719.
            var corner = new Point(
                position == PopupPosition.UpperLeftCorner || position == PopupPosition.LowerLeftCorner ? 0 : area.Width - second.Width - 5,
                position == PopupPosition.UpperLeftCorner || position == PopupPosition.UpperRightCorner ? 0 : area.Bottom - second.Height - 5);
            Assert.Equal(corner, second.Location);

            PopupManager.ShowInfoPopup("third");
            // The third popup stacks one step away from the reordered popup in the corner.
            Assert.Equal(corner + step, Popups.Last().Location);
        }

        [Theory]
        [InlineData("btnOk", true)]
        [InlineData("btnCancel", false)]
        public void SettingsFormOkSavesCancelKeeps(string button, bool saved)
        {
            PopupManager.ShowSetupPopupForm();
            var form = Assert.Single(Application.OpenForms.OfType<PopupSettingsForm>());
            // The helper finds a control by name anywhere in the form's control tree and requires
            // exactly one match; casting through object lets any control type be requested.
            T Find<T>(string name) => (T)(object)form.Controls.Find(name, true).Single();
            // The form starts from the default timeout of 2000.
            Assert.Equal(2000, Find<NumericUpDown>("numPopupTimeout").Value);

            Find<NumericUpDown>("numPopupTimeout").Value = 3500;
            Find<ComboBox>("cbPopupPosition").SelectedItem = PopupPosition.UpperLeftCorner;
            Find<ComboBox>("cbPopupLayout").SelectedItem = PopupLayout.Horizontal;
            Find<Button>("btnPopupBorderColor").BackColor = Color.FromArgb(10, 20, 30);
            Find<CheckBox>("chkUseWindowSliding").Checked = false;
            Find<CheckBox>("chkUseWindowFading").Checked = true;
            Find<CheckBox>("chkReorderPopups").Checked = false;
            Find<NumericUpDown>("numPopupsEffectShowTimeout").Value = 150;
            Find<NumericUpDown>("numPopupsEffectHideTimeout").Value = 450;
            Find<NumericUpDown>("numPopupFormOpacity").Value = 90;
            Find<Button>(button).PerformClick();
            // Both OK and Cancel are expected to close and dispose the form.
            Assert.True(form.IsDisposed);

            // A fresh PopupSettings is expected to read the settings file, so checking it
            // alongside Default shows that OK wrote every value to disk while Cancel changed
            // neither the file nor Default.
            foreach (var settings in new[] { PopupSettings.Default, new PopupSettings() })
            {
                // The defaults are 2000 ms, lower right corner, vertical layout, MidnightBlue
                // border, sliding on, fading off, reorder on, 200 and 400 ms effects, and opacity
                // 70.
                Assert.Equal(saved ? 3500 : 2000, settings.PopupTimeout);
                Assert.Equal(saved ? PopupPosition.UpperLeftCorner : PopupPosition.LowerRightCorner, settings.PopupPosition);
                Assert.Equal(saved ? PopupLayout.Horizontal : PopupLayout.Vertical, settings.PopupLayout);
                // Colours are compared by ToArgb because Color equality also compares names, and a
                // named colour such as MidnightBlue would not equal the same ARGB value read back.
                Assert.Equal((saved ? Color.FromArgb(10, 20, 30) : Color.MidnightBlue).ToArgb(), settings.PopupBorderColor.ToArgb());
                Assert.Equal(!saved, settings.UseWindowSliding);
                Assert.Equal(saved, settings.UseWindowFading);
                Assert.Equal(!saved, settings.ReorderPopups);
                Assert.Equal(saved ? 150 : 200, settings.PopupsEffectShowTimeout);
                Assert.Equal(saved ? 450 : 400, settings.PopupsEffectHideTimeout);
                Assert.Equal(saved ? 90 : 70, settings.PopupFormOpacity);
            }
        }
    }
}
