/*
 * Declares an empty internal class with no members in this namespace.
 */
namespace TeoSchool.UIControls.OurMinistry
{
    internal class TotalMeetSchedule
    {
    }
}
