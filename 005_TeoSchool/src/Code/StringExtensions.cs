namespace TeoSchool.Code
{
    using System.Text.RegularExpressions;

    public static class StringExtensions
    {
        private static readonly Regex NumberRegex = new Regex(@"\d+");

        /// <summary>
        /// The first number in the text, e.g. 12 for "Песня 12 и молитва"; null when the text is
        /// null or holds no number.
        /// </summary>
        public static int? ExtractNumberFromString(this string text)
        {
            var match = NumberRegex.Match(text ?? string.Empty);
            return match.Success && int.TryParse(match.Value, out var number) ? number : (int?)null;
        }
    }
}
