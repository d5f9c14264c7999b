using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace PriroTra {
    /// <summary>
    /// Represents the possible layout where the popups will be placed.
    /// </summary>
    public enum PopupLayout
    {

        /// <summary>
        /// Places the popups side by side. The most recent popup is placed on right or on left based on PopupPosition.
        /// </summary>
        Horizontal,

        /// <summary>
        /// Places the popups vertically. The most recent popup is placed beneath or above the lastest based on PopupPosition.
        /// </summary>
        Vertical
    }

    /// <summary>
    /// Represents the possible position where the popup will be placed.
    /// </summary>
    public enum PopupPosition
    {

        /// <summary>
        /// The popup will be placed at the top left corner.
        /// </summary>
        UpperLeftCorner,

        /// <summary>
        /// The popup will be placed at the bottom left corner.
        /// </summary>
        LowerLeftCorner,

        /// <summary>
        /// The popup will be placed at the top right corner.
        /// </summary>
        UpperRightCorner,

        /// <summary>
        /// The popup will be placed at the bottom right corner.
        /// </summary>
        LowerRightCorner
    }

    /// <summary>
    /// Represents popups preferences.
    /// </summary>
    public class PopupSettings {

        /// <summary>
        /// Milliseconds before a popup closes by timeout, and also the retry period while closing
        /// is blocked.
        /// </summary>
        private int popupTimeout = 2000;
        private PopupPosition popupPosition = PopupPosition.LowerRightCorner;
        private PopupLayout popupLayout = PopupLayout.Vertical;
        private Color popupBorderColor = Color.MidnightBlue;
        private bool useWindowSliding = true;
        private bool useWindowFading = false;
        private bool reorderPopups = true;

        private int popupsEffectShowTimeout = 200;
        private int popupsEffectHideTimeout = 400;
        /// <summary>
        /// Percentage from 0 to 100, divided by 100 to give the form's Opacity.
        /// </summary>
        private int popupFormOpacity = 70;
        private static PopupSettings @default;

        /// <summary>
        /// The file in the user's application-data folder holding one "Name=value" line per property.
        /// </summary>
        private static string FileName => Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData), "PriroTra", "PopupSettings.txt");

        /// <summary>
        /// Creates a new instance of the <see cref="PopupSettings"/> class holding the saved user settings.
        /// </summary>
        public PopupSettings () {
            Reload ();
        }

        /// <summary>
        /// Gets or sets the value indicating the number of miliseconds after that the popup will be closed.
        /// </summary>
        public int PopupTimeout {
            get { return popupTimeout; }
            set { popupTimeout = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating the first position that popup will assume.
        /// </summary>
        public PopupPosition PopupPosition {
            get { return popupPosition; }
            set { popupPosition = value; }
        }

        /// <summary>
        /// Gets or sets the layout that popups should follow.
        /// </summary>
        public PopupLayout PopupLayout {
            get { return popupLayout; }
            set { popupLayout = value; }
        }

        /// <summary>
        /// Gets or sets the color to use to paint the popup window border.
        /// </summary>
        public Color PopupBorderColor {
            get { return popupBorderColor; }
            set { popupBorderColor = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating if window sliding should be used.
        /// </summary>
        public bool UseWindowSliding {
            get { return useWindowSliding; }
            set { useWindowSliding = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating if window fading should be used.
        /// </summary>
        public bool UseWindowFading {
            get { return useWindowFading; }
            set { useWindowFading = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating if the shown popups should be reordered when one is closed.
        /// </summary>
        public bool ReorderPopups {
            get { return reorderPopups; }
            set { reorderPopups = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating the miliseconds that should be used to show the effect on the popup. Default is 200 milliseconds.
        /// </summary>
        public int PopupsEffectShowTimeout {
            get { return popupsEffectShowTimeout; }
            set { popupsEffectShowTimeout = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating the miliseconds that should be used to hide the effect on the popup. Default is 400 milliseconds.
        /// </summary>
        public int PopupsEffectHideTimeout {
            get { return popupsEffectHideTimeout; }
            set { popupsEffectHideTimeout = value; }
        }

        /// <summary>
        /// Gets or sets the value indicating the opacity which popups should be shown. Default is 70.
        /// </summary>
        public int PopupFormOpacity {
            get { return popupFormOpacity; }
            set { popupFormOpacity = value; }
        }

        /// <summary>
        /// Gets the values for the default <see cref="PopupSettings"/>.
        /// </summary>
        public static PopupSettings Default => @default ?? (@default = new PopupSettings());

        /// <summary>
        /// Save user settings.
        /// </summary>
        public void Save () {
            Directory.CreateDirectory (Path.GetDirectoryName (FileName));

            using (StreamWriter writer = new StreamWriter (FileName)) {
                foreach (PropertyInfo property in GetType ().GetProperties (BindingFlags.Public | BindingFlags.Instance)) {
                    writer.WriteLine (property.Name + "=" + TypeDescriptor.GetConverter (property.PropertyType).ConvertToInvariantString (property.GetValue (this)));
                }
            }
        }

        /// <summary>
        /// Reload user settings from storage.
        /// </summary>
        public void Reload () {
            if (!File.Exists (FileName)) {
                return;
            }

            foreach (string line in File.ReadAllLines (FileName)) {
                string[] pair = line.Split (new[] { '=' }, 2);
                PropertyInfo property = GetType ().GetProperty (pair[0], BindingFlags.Public | BindingFlags.Instance);

                property?.SetValue (this, TypeDescriptor.GetConverter (property.PropertyType).ConvertFromInvariantString (pair[1]));
            }
        }

    }
}
