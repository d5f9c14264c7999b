/*
 * Hands out three fixed solid-colour brushes, each created on first read of its property and
 * cached in a static field, so every later read returns that same brush instance.
 */
using System.Windows.Media;

namespace TeoSchool.Code
{
    internal static class BrushFactory
    {
        private static Brush studentNotSelectedBrush;

        private static Brush errorBrush;

        private static Brush jwColorPart2Brush;

        public static Brush StudentNotSelectedBrush => studentNotSelectedBrush ?? ( studentNotSelectedBrush = new SolidColorBrush( Color.FromRgb( 0xCC, 0xCC, 0xFF ) ) );

        public static Brush ErrorBrush => errorBrush ?? ( errorBrush = new SolidColorBrush( Color.FromRgb( 247, 186, 207 ) ) );

        public static Brush JwColorPart2Brush => jwColorPart2Brush ?? ( jwColorPart2Brush = new SolidColorBrush( Color.FromRgb( 0xC1, 0x86, 0x26 ) ) );
    }
}
