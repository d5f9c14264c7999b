/*
 * Gives the factor that shrinks text to fit a box while keeping 5 units of padding: text 200 wide
 * in a box 105 wide gives 0.5, and text that already fits stays at 1.
 */
namespace TeoSchool.Code
{
    using System;
    using System.Windows.Controls;

    public static class FontScaleCalculator
    {
        private const int TextPadding = 5;

        public static Double GetFontScale(Double textWidth, Double boxWidth)
        {
            return Math.Min((boxWidth - TextPadding) / textWidth, 1);
        }
    }
}
