/*
 * Produces "H:mm" clock strings for a schedule from a start time. Next advances a running cursor,
 * while FromStart offsets from the fixed start and leaves the cursor alone.
 */
using System;
using System.Globalization;

namespace TeoSchool.Code
{
    internal class MeetTimeCalculator
    {
        readonly TimeSpan startTime;
        TimeSpan nextTime;

        public MeetTimeCalculator( TimeSpan startTime )
        {
            this.startTime = startTime;
            nextTime = this.startTime;
        }

        public string Next( int addMinutes )
        {
            nextTime = nextTime.Add( new TimeSpan( 0, addMinutes, 0 ) );
            // Hours is the hour part only, so times wrap past midnight; with start 19:00, Next(5)
            // gives "19:05" and then Next(10) gives "19:15".
            return nextTime.Hours + ":" + nextTime.Minutes.ToString( "00", CultureInfo.InvariantCulture );
        }

        public string Next( int addMinutes, int additionalMinutes )
        {
            // The extra minutes apply only to a positive step; Next(0, 1) leaves the cursor where
            // it is.
            return Next( addMinutes > 0 ? addMinutes + additionalMinutes : addMinutes );
        }

        public string FromStart( int addMinutes )
        {
            var newTime = startTime.Add( new TimeSpan( 0, addMinutes, 0 ) );
            return newTime.Hours + ":" + newTime.Minutes.ToString( "00", CultureInfo.InvariantCulture );
        }
    }
}
