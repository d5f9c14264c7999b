/*
 * Holds one process-wide settings instance, loaded on first access through
 * MelnoDex.AppSettings.Load with a double-checked lock. The same object exposes the list of meets
 * for callers to edit in place, and SaveSettings writes the cached instance back.
 */
namespace TeoSchool.Code
{
    using System.Collections.Generic;
    using TeoSchool.Code.Entity;

    internal class MeetSettings : MelnoDex.AppSettings
    {
        private static readonly object LockObject = new object();

        private static MeetSettings current;
        public static MeetSettings Current
        {
            get
            {
                if (current == null)
                {
                    lock (LockObject)
                    {
                        // The second null check stops a thread that waited on the lock from
                        // loading the settings a second time.
                        if (current == null)
                            current = MelnoDex.AppSettings.Load<MeetSettings>();
                    }
                }
                return current;
            }
        }

        private readonly List<SimpleMeetInfo> allMeets = new List<SimpleMeetInfo>();

        /// <summary>
        /// Has no setter and returns the same list instance, so callers change its contents
        /// directly before calling SaveSettings.
        /// </summary>
        public List<SimpleMeetInfo> AllMeets => allMeets;

        public static void SaveSettings()
        {
            // Saves the cached field as it stands, so Current should have been read first to load
            // the instance being saved.
            MelnoDex.AppSettings.Save(current);
        }
    }
}
