/*
 * Fetches a meeting's change history as JSON over HTTP. The URL is the base URL plus the meeting's
 * week start date, and the sync token from settings is sent as a header. On any failure the error
 * is logged with the URL, a popup is shown, and null is returned instead of throwing.
 */
using MelnoDex.Common;
using PriroTra;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using TeoSchool.Code.Entity;
using TeoSchool.Properties;

namespace TeoSchool.Code.History
{
	public class HistoryService : IDisposable
	{
		private readonly WebClient webClient = new WebClient { Encoding = Encoding.UTF8 };

		/// <summary>
		/// The HistoryApiUrl app setting overrides the built-in default.
		/// </summary>
		public static string HistoryUrl { get; set; } = ConfigurationManager.AppSettings["HistoryApiUrl"] ?? "https://api.example/api/history/";

		public async Task<List<SyncHistory>> LoadMeetHistory(MeetInfo meet)
		{
			webClient.Headers.Add("t", MainSettings.Current.SyncToken);
			var url = HistoryUrl + meet.WeekFrom.ToYearMonthDayString();

			try
			{
				var json = await webClient.DownloadStringTaskAsync(url);
				var result = JsonConvert.DeserializeObject<List<SyncHistory>>(json);
				return result;
			}
			catch (Exception ex)
			{
				LogFile.Default.WriteErrorToTelegram(ex, url);
				PopupManager.ShowErrorPopup(Resources.MessageBox_LoginError, ex.Message);
			}

			// Callers must treat null as a failed load.
			return null;
		}

		public void Dispose()
		{
			webClient?.Dispose();
		}
	}
}
