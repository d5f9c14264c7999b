/*
 * Numbers the rooms of a meeting from 0 and maps each room to its display name and to the
 * StudyRules flag a student needs to be assigned there.
 */
using TeoSchool.Properties;

namespace TeoSchool.Code.Entity
{
    public enum RoomNumber
    {
        FirstRoom = 0,
        /// <summary>
        /// An alias of FirstRoom, both 0, so they compare equal and share one switch branch.
        /// </summary>
        MainRoom = FirstRoom,
        SecondRoom = 1,
        ThirdRoom = 2,
    }

    public static class RoomNumberExtensions
    {
        /// <summary>
        /// The class name from the settings, or the standard room name when none is set.
        /// </summary>
        public static string ToDisplayName(this RoomNumber roomNumber)
        {
            switch (roomNumber)
            {
                case RoomNumber.SecondRoom:
                    return string.IsNullOrWhiteSpace(MainSettings.Current.SecondRoomClassName) ? Resources.Room_Second : MainSettings.Current.SecondRoomClassName;
                case RoomNumber.ThirdRoom:
                    return string.IsNullOrWhiteSpace(MainSettings.Current.ThirdRoomClassName) ? Resources.Room_Third : MainSettings.Current.ThirdRoomClassName;
                // Also taken by MainRoom and any value outside the enum, such as a cast 3, so such
                // a value reads as the main room.
                default:
                    return string.IsNullOrWhiteSpace(MainSettings.Current.MainRoomClassName) ? Resources.Room_Main : MainSettings.Current.MainRoomClassName;
            }
        }

        /// <summary>
        /// The rule a student needs to study in this room.
        /// </summary>
        public static StudyRules GetRoomRules(this RoomNumber roomNumber)
        {
            switch (roomNumber)
            {
                case RoomNumber.SecondRoom:
                    return StudyRules.SecondRoom;
                case RoomNumber.ThirdRoom:
                    return StudyRules.ThirdRoom;
                // The default covers FirstRoom too, mapped to the MainRoom flag.
                default:
                    return StudyRules.MainRoom;
            }
        }
    }
}
