using System.Net;

namespace TeoSchool.Code.Extensions
{
	public static class WebClientExtensions
	{
		/// <summary>
		/// Returns the answer of the first address that answers, or null when none does.
		/// </summary>
		public static string DownloadStringFirst(this WebClient webClient, string[] urls)
		{
			foreach (var url in urls)
			{
				try
				{
					return webClient.DownloadString(url);
				}
				catch (WebException)
				{
					// The next address is tried.
				}
			}
			return null;
		}
	}
}
