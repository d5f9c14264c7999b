/*
 * Bindable style values for printed ministry pages. The single UseBigFont switch sets font size,
 * label padding and label weight together, and each of those three setters raises PropertyChanged
 * so bound views restyle. The field defaults match the small mode: size 11, padding 3, normal
 * weight.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using TeoSchool.Annotations;

namespace TeoSchool.Code
{
    public class StyleDynamicPropertyStore : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private const int FontSizeSmall = 11;
        private const int FontSizeBig = 14;
        private const double PaddingForSmall = 3;
        private const double PaddingForBig = 0.5;

        private double ourMinistryPrintFontSize = FontSizeSmall;
        private double ourMinistryPrintLabelPadding = PaddingForSmall;
        private FontWeight ourMinistryPrintLabelWeight = FontWeights.Normal;

        private bool useBigFont;

        /// <summary>
        /// Every set pushes all three derived values, e.g. true gives size 14, padding 0.5 and
        /// bold; no change event is raised for UseBigFont itself.
        /// </summary>
        public bool UseBigFont
        {
            get
            {
                return useBigFont;
            }
            set
            {
                useBigFont = value;
                OurMinistryPrintFontSize = useBigFont ? FontSizeBig : FontSizeSmall;
                OurMinistryPrintLabelPadding = useBigFont ? PaddingForBig : PaddingForSmall;
                OurMinistryPrintLabelWeight = useBigFont ? FontWeights.Bold : FontWeights.Normal;
            }
        }

        public double OurMinistryPrintFontSize
        {
            get
            {
                return ourMinistryPrintFontSize;
            }
            set
            {
                // The event fires on every set, even when the value has not changed.
                ourMinistryPrintFontSize = value;
                OnPropertyChanged();
            }
        }

        public double OurMinistryPrintLabelPadding
        {
            get
            {
                return ourMinistryPrintLabelPadding;
            }
            set
            {
                ourMinistryPrintLabelPadding = value;
                OnPropertyChanged();
            }
        }

        public FontWeight OurMinistryPrintLabelWeight
        {
            get
            {
                return ourMinistryPrintLabelWeight;
            }
            set
            {
                ourMinistryPrintLabelWeight = value;
                OnPropertyChanged();
            }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged( [CallerMemberName] string propertyName = null )
        {
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
        }
    }
}
