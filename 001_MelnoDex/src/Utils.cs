/*
 * Shared helpers for the WPF application. They resolve paths under the base directory, detach
 * controls from their parents, show message boxes and a text prompt, read and write properties by
 * reflection, grow and merge integer arrays, and forward popups. AskQuestion moves itself onto the
 * core dispatcher when called from another thread, while the other message helpers show the box on
 * the calling thread. No state is kept here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MelnoDex.UIControls;

namespace MelnoDex
{
    public static class Utils
    {
        public static string GetFullSettingsPath(string fileName)
        {
            const string SettingsDirectory = "DATA";
            string settingsDirectoryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SettingsDirectory);
            // Creates the DATA folder next to the executable on first use, so callers can write to
            // the returned path directly. A rooted fileName replaces the folder, as Path.Combine
            // does.
            if (!Directory.Exists(settingsDirectoryPath))
            {
                Directory.CreateDirectory(settingsDirectoryPath);
            }
            return Path.Combine(settingsDirectoryPath, fileName);
        }

        public static string GetFullDirectoryPath(string relativePath)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativePath);
        }

        public static void DisconnectWpfItem(Control control)
        {
            // Handles panel, items-control and content-control parents; any other parent type
            // leaves the control attached, without error.
            if (control.Parent == null)
            {
                return;
            }
            Panel panel = control.Parent as Panel;
            if (panel != null)
            {
                panel.Children.Remove(control);
                return;
            }
            ItemsControl itemsControl = control.Parent as ItemsControl;
            if (itemsControl != null)
            {
                itemsControl.Items.Remove(control);
                return;
            }
            ContentControl contentControl = control.Parent as ContentControl;
            if (contentControl != null)
            {
                contentControl.Content = null;
                return;
            }
        }

        /// <summary>
        /// Matches AskQuestion's signature so that method can be handed to Dispatcher.Invoke.
        /// </summary>
        internal delegate bool MessageBoxDelegate(string caption, string question, params object[] args);

        public static bool AskQuestion(string caption, string question, params object[] args)
        {
            if (CoreApplication.CurrentDispatcher != null && !CoreApplication.CurrentDispatcher.CheckAccess())
            {
                // The args array travels as a single invoke argument, lands in the params
                // parameter on the UI thread, and the boxed bool result is unboxed here.
                return (bool)CoreApplication.CurrentDispatcher.Invoke(new MessageBoxDelegate(AskQuestion), new object[] { caption, question, args });
            }
            if (System.Windows.Application.Current != null && System.Windows.Application.Current.MainWindow != null)
            {
                // Owned by the main window when there is one; No is the default result.
                return MessageBox.Show(System.Windows.Application.Current.MainWindow, string.Format(CultureInfo.CurrentUICulture, question, args), caption, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, MessageBoxOptions.None) == MessageBoxResult.Yes;
            }
            return MessageBox.Show(string.Format(CultureInfo.CurrentUICulture, question, args), caption, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, MessageBoxOptions.None) == MessageBoxResult.Yes;
        }

        public static void ShowMessage(string caption, string question, params object[] args)
        {
            MessageBox.Show(string.Format(CultureInfo.CurrentUICulture, question, args), caption, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK, MessageBoxOptions.None);
        }

        public static void ShowErrorMessage(string caption, string question, params object[] args)
        {
            try
            {
                MessageBox.Show(string.Format(CultureInfo.CurrentUICulture, question, args), caption, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.None);
            }
            catch (FormatException)
            {
                // A question whose braces don't fit args makes string.Format throw, so the raw
                // text is shown instead; ShowMessage has no such fallback.
                MessageBox.Show(question, caption, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.None);
            }
        }

        public static void HackWindowForAllowHide(Window window)
        {
            // Clears WPF Window's private _isClosing field by reflection. If the framework has no
            // field of that name, GetField returns null and this throws NullReferenceException.
            typeof(Window).GetField("_isClosing", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(window, false);
        }

        public static bool IsNumberPressed(Key key)
        {
            // Top-row and keypad digits plus Backspace and Delete, so editing keys still pass.
            if ((key >= Key.D0 && key <= Key.D9) || (key >= Key.NumPad0 && key <= Key.NumPad9) || key == Key.Back || key == Key.Delete)
            {
                return true;
            }
            return false;
        }

        public static string ShowPromptDialog(string title, string question)
        {
            return ShowPromptDialog(title, question, null);
        }

        public static string ShowPromptDialog(string title, string question, string defaultValues)
        {
			PromptWindow w = new PromptWindow
			{
				Title = title ?? string.Empty,
				QuestionBlock = { Text = question ?? string.Empty },
				ResponseBox = { Text = defaultValues ?? string.Empty }
			};
			// The typed text is returned only when the dialog result is true; cancel or close
			// gives null, distinct from an empty answer.
			return (w.ShowDialog() == true) ? w.ResponseBox.Text : null;
        }

        public static void UpdateProperty(this object item, string propertyName, object value)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }
            PropertyInfo info = item.GetType().GetProperty(propertyName);
            if (info == null)
            {
                // An unknown property name is ignored silently; a value of the wrong type makes
                // SetValue throw.
                return;
            }
            info.SetValue(item, value, null);
        }

        public static object GetPropertyValue(this object item, string propertyName)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }
            // Walks a dotted path such as "Owner.Name", reading each segment from the previous
            // result and dropping empty segments. A null link or an unknown name ends the walk
            // with null.
            string[] tree = propertyName.Split(new[]{'.'}, StringSplitOptions.RemoveEmptyEntries);
            object instance = item;
            object propertyValue = null;
            foreach (string property in tree)
            {
                if (instance == null)
                {
                    break;
                }
                propertyValue = GetInnerPropertyValue(instance, property);
                instance = propertyValue;
            }
            return propertyValue;
        }

        private static object GetInnerPropertyValue(object item, string propertyName)
        {
            PropertyInfo info = item.GetType().GetProperty(propertyName);
            if (info != null)
            {
                return info.GetValue(item, null);
            }
            return null;
        }

        public static bool IsPropertyExists(Type type, string propertyName)
        {
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }
            return type.GetProperty(propertyName) != null;
        }

        public static int GetArrayValue(int[] array, int index)
        {
            // Indexes past the end read as 0 instead of throwing; negative indexes still throw.
            if (array.Length <= index)
            {
                return 0;
            }
            return array[index];
        }

        public static void SetArrayValue(ref int[] array, int index, int value)
        {
            if (array.Length <= index)
            {
                // Grows the array to index + 1, filling new slots with zero; length 2 with index 4
                // gives length 5. Array.Resize allocates a new array, which is why the parameter
                // is ref.
                System.Array.Resize(ref array, index + 1);
            }
            array[index] = value;
        }

        /// <summary>
        /// When array2IsNew, every positive element of array2 overwrites the matching slot, and the
        /// result is at least as long as array2. For example, [1,0,3] with [0,5,2,7] and true gives
        /// [1,5,2,7]. With false it only pads to [1,0,3,0]. array1 is changed in place unless it
        /// had to be resized.
        /// </summary>
        public static int[] UpdateArrayNotZero(int[] array1, int[] array2, bool array2IsNew)
        {
            if (array1 == null)
            {
                if (array2 == null)
                {
                    return null;
                }
                array1 = new int[array2.Length];
            }
            else if (array2 == null)
            {
                return array1;
            }
            if (array2.Length > array1.Length)
            {
                System.Array.Resize(ref array1, array2.Length);
            }
            int minLength = Math.Min(array1.Length, array2.Length);
            for (int i = 0; i < minLength; i++)
            {
                if (array2[i] > 0 && array2[i] != array1[i] && array2IsNew)
                {
                    array1[i] = array2[i];
                }
            }
            return array1;
        }

        public static void ShowInfoPopup(string caption, string msg)
        {
            PriroTra.PopupManager.ShowInfoPopup(caption, msg);
        }

        public static void ShowErrorPopup(string caption, string error)
        {
            PriroTra.PopupManager.ShowErrorPopup(caption, error);
        }
    }
}
