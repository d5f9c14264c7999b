/*
 * Binds Ukrainian to the code "K", a display name and the uk-UA culture, passing the code to the
 * base class.
 */
using System.Globalization;

namespace TeoSchool.Code.Parser
{
    public class UkrainianJwLanguage : JwLanguage
    {
		public const string JwCode = "K";

        public override string Name => "українська";

        public UkrainianJwLanguage() : base(JwCode)
        {
		}
        
        public override CultureInfo GetCultureInfo()
        {
            return CultureInfo.GetCultureInfo("uk-UA");
        }
	}
}
