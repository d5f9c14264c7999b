/*
 * Binds Russian to the code "U", a display name and the ru-RU culture.
 */
using System.Globalization;

namespace TeoSchool.Code.Parser
{
    public class RussianJwLanguage : JwLanguage
    {
        public const string JwCode = "U";

        public RussianJwLanguage() : base(JwCode)
        {
		}

        public override string Name => "русский";

        public override CultureInfo GetCultureInfo()
        {
            return CultureInfo.GetCultureInfo("ru-RU");
        }
	}
}
