/*
 * Holds the list of meet templates as a lazily loaded process-wide singleton read from
 * templates.config. When the loaded file yields no templates, two defaults numbered 1 and 2 are
 * added. SaveSettings writes the singleton back to the same file, and FindMeetTemplateByIndex
 * reads through Current, which loads it on first use.
 */
using System.Collections.Generic;
using MelnoDex;
using TeoSchool.Code.Templates;

namespace TeoSchool.Code
{
    public class MeetTemplateSettings : AppSettings
    {
        private readonly List<MeetTemplate> allMeetTemplates = new List<MeetTemplate>();

        private static MeetTemplateSettings current;
        private static readonly object LockObject = new object();

        public static MeetTemplateSettings Current
        {
            get
            {
                if ( current != null )
                {
                    return current;
                }
                lock ( LockObject )
                {
                    // Second null check inside the lock: a thread that waited on the lock finds
                    // the instance built by the first thread and returns it instead of loading
                    // again.
                    System.Threading.Thread.MemoryBarrier();
                    if ( current != null )
                    {
                        return current;
                    }
                    current = Load<MeetTemplateSettings>( "templates.config" );
                    if ( current.AllMeetTemplates.Count == 0 )
                    {
                        current.AllMeetTemplates.Add( MeetTemplate.CreateDefaultTemplate( 1 ) );
                        current.AllMeetTemplates.Add( MeetTemplate.CreateDefaultTemplate( 2 ) );
                    }
                    return current;
                }
            }
        }

        public List<MeetTemplate> AllMeetTemplates => allMeetTemplates;

        public static void SaveSettings()
        {
            Save( current, "templates.config" );
        }

        public static MeetTemplate FindMeetTemplateByIndex( int index )
        {
            if ( index < 0 || index >= Current.AllMeetTemplates.Count )
            {
                // An out-of-range index falls back to the first template; index 5 or -1 with two
                // templates returns template 0.
                index = 0;
            }
            return Current.AllMeetTemplates[ index ];
        }
    }
}
