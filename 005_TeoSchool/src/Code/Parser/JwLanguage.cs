/*
 * Defines the supported meeting-workbook languages and builds the media API request URLs for one
 * language's workbook issue. AllLanguages holds one instance of each concrete subclass, and the
 * JSON converter picks from that list by Code, so equality and hashing rest on Code alone. Code is
 * set only by the protected constructor; the public parameterless one leaves it null.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace TeoSchool.Code.Parser
{
    [JsonConverter(typeof(JwLanguageConverter))]
    [XmlInclude(typeof(RussianJwLanguage))]
    [XmlInclude(typeof(UkrainianJwLanguage))]
    public abstract class JwLanguage : IJwLanguage
    {
        /// <summary>
        /// A new list with new instances is built on every access; lookups still work because
        /// Equals compares Code.
        /// </summary>
        public static List<JwLanguage> AllLanguages => new List<JwLanguage>
        {
            new RussianJwLanguage(),
            new UkrainianJwLanguage(),
        };

        public abstract string Name { get; }

        /// <summary>
        /// https://www.jw.org/en/languages/
        /// </summary>
        public string Code { get; }

        public abstract CultureInfo GetCultureInfo();

        public JwLanguage()
        {
        }

        protected JwLanguage(string code)
        {
            Code = code;
        }

        /// <summary>
        /// https://jw.stackexchange.com/questions/15094/does-the-jw-org-website-have-an-api
        /// </summary>
        public string[] GetMeetDownloadUrls(System.DateTime weekFrom, System.DateTime alternativeWeekFrom)
        {
            // The primary-API URL for weekFrom always comes first; its issue parameter is the
            // week's year and month as six digits (yyyyMM).
            var list =  new List<string> { CreateUrlForWeek(weekFrom) };

            if (alternativeWeekFrom != weekFrom)
            {
                list.Add(CreateUrlForWeek(alternativeWeekFrom));
            }
            
            // The secondary-CDN URL, built from alternativeWeekFrom, is always last, so the result
            // has two entries when both dates are equal and three otherwise.
            list.Add(CreateUrlForWeekFromSecondaryCdn(alternativeWeekFrom));

            return list.ToArray();
        }

        private string CreateUrlForWeek(System.DateTime weekFrom)
        {
            return $"{ConfigurationManager.AppSettings["JwMediaApiUrl"] ?? "https://b.jw-cdn.org/apis/pub-media/GETPUBMEDIALINKS"}?issue={weekFrom:yyyyMM}&output=json&pub=mwb&fileformat=EPUB&alllangs=0&langwritten={Code}";
        }

        private string CreateUrlForWeekFromSecondaryCdn(System.DateTime weekFrom)
        {
            return $"{ConfigurationManager.AppSettings["JwAppsMediaApiUrl"] ?? "https://apps.jw.org/GETPUBMEDIALINKS"}?issue={weekFrom:yyyyMM}&output=json&pub=mwb&fileformat=EPUB&alllangs=0&langwritten={Code}";
        }
        
        public override bool Equals(object obj)
        {
            return obj is JwLanguage lang && lang.Code == Code;
        }

        public override int GetHashCode()
        {
            // A null Code hashes to 0, which stays consistent with Equals treating two null-coded
            // languages as equal.
            return (Code != null ? Code.GetHashCode() : 0) * 397;
        }
    }
}
