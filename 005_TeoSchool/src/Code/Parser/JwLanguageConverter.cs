/*
 * Reads a JwLanguage from JSON by taking its Code property and returning the matching entry of
 * JwLanguage.AllLanguages. When the code is missing or unknown it falls back to the first entry,
 * the Russian language. Writing is not supported, so CanWrite is false and serialization uses the
 * default handling.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TeoSchool.Code.Parser
{
    public class JwLanguageConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(JwLanguage);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                                        JsonSerializer serializer)
        {
            JObject jo = JObject.Load(reader);
            var languageCode = jo["Code"]?.Value<string>();

            return JwLanguage.AllLanguages.Find(l => l.Code == languageCode) ?? JwLanguage.AllLanguages.First();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
