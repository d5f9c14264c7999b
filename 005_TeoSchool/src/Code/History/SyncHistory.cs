using System;
using Newtonsoft.Json;
using TeoSchool.Code.Entity;

namespace TeoSchool.Code.History
{
	/// <summary>
	/// An earlier version of a week kept by the server: when it was replaced by a sync, and the
	/// week's JSON as it was synced.
	/// </summary>
	public class SyncHistory
	{
		public DateTime SyncDate { get; set; }
		public string Data { get; set; }

		public MeetInfo ToMeetInfo()
		{
			return JsonConvert.DeserializeObject<MeetInfo>(Data);
		}
	}
}
