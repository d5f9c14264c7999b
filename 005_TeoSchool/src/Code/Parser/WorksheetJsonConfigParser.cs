/*
 * Pulls the EPUB download URL from a JSON config: the first value nested four levels under "files"
 * is read as an array, and its first element's file.url is returned. A missing path or invalid
 * JSON yields null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TeoSchool.Code.Parser
{
	public static class WorksheetJsonConfigParser
	{
		public static string FindEpubUrl(string json)
		{
			try
			{
				return TryFindEpubUrl(json);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static string TryFindEpubUrl(string json)
		{
			var jObject = JObject.Parse(json)["files"]?.First?.First?.First?.First;
			if (jObject == null)
				throw new JsonException();
			var jArray = JArray.FromObject(jObject);
			return jArray[0]["file"]?["url"]?.ToString();
		}
	}
}
