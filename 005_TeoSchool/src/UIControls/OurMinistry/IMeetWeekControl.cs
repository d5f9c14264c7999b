using TeoSchool.Code.Entity;

namespace TeoSchool.UIControls.OurMinistry
{
	/// <summary>
	/// One week of the schedule in MainSchedule. Implementers also need a public constructor
	/// taking the week's MeetInfo, because MainSchedule creates them through Activator.
	/// </summary>
	public interface IMeetWeekControl
	{
		MeetInfo CurrentMeetInfo { get; }

		bool ShowHeader { get; set; }

		bool ShowFooter { get; set; }

		void InitEdit();
	}
}
