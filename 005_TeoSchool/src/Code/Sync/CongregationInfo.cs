using System;

namespace TeoSchool.Code.Sync
{
    /// <summary>
    /// The congregation sent with each sync. The server answers with its own record, whose Uid
    /// and name are then kept in the settings.
    /// </summary>
    public class CongregationInfo
    {
        public Guid? Uid { get; set; }
        public string Name { get; set; }

        public static CongregationInfo FromCurrentSettings()
        {
            return new CongregationInfo { Uid = MainSettings.Current.CongregationUid, Name = MainSettings.Current.CongregationName };
        }

        public void UpdateCurrentSettings()
        {
            MainSettings.Current.CongregationUid = Uid;
            MainSettings.Current.CongregationName = Name ?? MainSettings.Current.CongregationName;
        }
    }
}
