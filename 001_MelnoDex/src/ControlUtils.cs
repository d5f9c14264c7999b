/*
 * Small WPF helpers. A TextChanged handler turns a typed straight double quote into an opening or
 * closing guillemet, and a key filter lets only digits and editing keys through. There are
 * searches up the logical tree and down the visual tree for an element of a given type, and a
 * StackPanel refill from objects that build their own buttons.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MelnoDex
{
    public static class ControlUtils
    {
        public static void ReplaceQuotesTextChangeEventHandler(object sender, TextChangedEventArgs e)
        {
            ReplaceQuotesTextChange((TextBox) sender);
        }

        public static void ReplaceQuotesTextChange(TextBox textBox)
        {
            // At caret position 0 there is no preceding character to inspect.
            if (textBox.SelectionStart <= 0) return;
            
            if (textBox.Text[textBox.SelectionStart - 1] == '"')
            {
                // One character is replaced by one character, so restoring the saved caret puts it
                // right after the new quote. The TextChanged raised by setting SelectedText finds
                // no '"' before the caret and does nothing.
                var ss = textBox.SelectionStart;
                var prevSymbol = textBox.SelectionStart > 1 ? textBox.Text[textBox.SelectionStart - 2] : '\0';
                textBox.SelectionStart--;
                textBox.SelectionLength++;
                textBox.SelectedText = ReplaceQuote(prevSymbol);
                textBox.SelectionStart = ss;
                textBox.SelectionLength = 0;
            }
        }

        private static string ReplaceQuote(char prevSymbol)
        {
            // At the start of the text or after a space the quote opens, otherwise it closes:
            // typing a "b" gives a «b».
            return (prevSymbol == ' ' || prevSymbol == '\0') ? "«" : "»";
        }

        public static T FindParent<T>(FrameworkElement element) where T: FrameworkElement
        {
            var parent = FindParentInternal<T>(element);
            return parent as T;
        }

        /// <summary>
        /// Checks the element itself first, then follows FrameworkElement.Parent. Returns null when
        /// the chain ends or reaches a parent that is not a FrameworkElement.
        /// </summary>
        private static FrameworkElement FindParentInternal<T>(FrameworkElement element)
        {
            if (element == null)
                return null;
            if (element is T)
                return element;

            return FindParentInternal<T>(element.Parent as FrameworkElement);
        }

        public static void NumberOnly_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only top-row digit keys pressed without Shift pass; numeric keypad keys reach the
            // block at the end.
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) &&
                (Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift)
            {
                return;
            }
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                return;
            }
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Tab)
            {
                return;
            }
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                return;
            }

            // Marking the preview event handled keeps the key from reaching the text box.
            e.Handled = true;
        }

        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = null;
            // Searches depth-first: each child is tested before its descendants, and the first
            // match in child order wins. Returns null when nothing matches.
            var numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < numVisuals; i++)
            {
                var v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                    child = GetVisualChild<T>(v);

                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        public static void UpdateStackPanelItems(this StackPanel panel, IEnumerable<ICreateButtonFromObject> data)
        {
            if (panel == null) throw new System.ArgumentNullException(nameof(panel));
            // The panel is cleared even for null or empty data, which leaves it empty. Null
            // buttons are skipped.
            panel.Children.Clear();
            if (data == null) return;
            var list = new List<ICreateButtonFromObject>(data);
            if (list.Count == 0) return;

            foreach (var pos in list)
            {
                var btn = pos.CreateButton();
                if (btn != null)
                    panel.Children.Add(btn);
            }
        }
    }
}
