using System;
using System.Runtime.InteropServices;

namespace PriroTra.Win32 {

    /// <summary>
    /// Win32 functions used by the popup windows.
    /// </summary>
    internal static class NativeMethods {

        /// <summary>
        /// Shows or hides the window with a slide or blend animation lasting dwTime milliseconds.
        /// </summary>
        [DllImport ("user32.dll")]
        internal static extern bool AnimateWindow (IntPtr hWnd, int dwTime, AnimateWindowFlag dwFlags);
    }
}
