namespace TeoSchool.Code.Entity
{
    /// <summary>
    /// An announcement to the congregation shown with the week.
    /// </summary>
    public class CongregationNotificationInfo
    {
        public string Message { get; set; }

        /// <summary>
        /// The repeat choice: 0 for none, 1 to 5 for a repeat period.
        /// </summary>
        public int Period { get; set; }
    }
}
