/*
 * A labelled value field whose properties pass straight through to named XAML text elements. It
 * holds no state of its own, so every read returns what the element currently shows. Header,
 * caption, value text and extra info each map to a separate text element.
 */
using System.Windows;
using System.Windows.Media;

namespace TeoSchool.UIControls
{
    /// <summary>
    /// Interaction logic for ValueTemplateControl.xaml
    /// </summary>
    public partial class ValueTemplateControl
    {
        public ValueTemplateControl()
        {
            InitializeComponent();
        }

        public string Header
        {
            get { return tbHeader.Text; }
            set { tbHeader.Text = value; }
        }

        public string Caption
        {
            get { return tbCaption.Text; }
            set { tbCaption.Text = value; }
        }

        public string AdditionalInfo
        {
            get { return tbValueInfo.Text; }
            set { tbValueInfo.Text = value; }
        }

        /// <summary>
        /// Alignment and wrapping both apply only to the caption element.
        /// </summary>
        public TextAlignment CaptionTextAlign
        {
            get { return tbCaption.TextAlignment; }
            set { tbCaption.TextAlignment = value; }
        }
        public TextWrapping TextWrapping
        {
            get { return tbCaption.TextWrapping; }
            set { tbCaption.TextWrapping = value; }
        }

        /// <summary>
        /// Value sets the text of tbValueText. The width, brush and weight properties below act on
        /// tbValue instead.
        /// </summary>
        public string Value
        {
            get { return tbValueText.Text; }
            set { tbValueText.Text = value; }
        }

        public double ValueMinWidth
        {
            get { return tbValue.MinWidth; }
            set { tbValue.MinWidth = value; }
        }
        public double HeaderWidth
        {
            get { return tbHeader.Width; }
            set { tbHeader.Width = value; }
        }

        public Brush ValueForeground
        {
            get { return tbValue.Foreground; }
            set { tbValue.Foreground = value; }
        }
        public FontWeight ValueFontWeight
        {
            get { return tbValue.FontWeight; }
            set { tbValue.FontWeight = value; }
        }
    }
}
