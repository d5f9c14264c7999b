/*
 * Converts the id lists of one MeetInfo to and from a four-line text form, one comma-separated row
 * per list in the order brothers, room 1, room 2, room 3, and can empty those lists. The instance
 * works on the MeetInfo passed to its constructor, so Deserialize and Reset change that object in
 * place. Reset also raises change notifications on it, so bound views refresh.
 */
using System;
using System.Linq;
using TeoSchool.Code.Entity;
using TeoSchool.Code.Extensions;

namespace TeoSchool.Code
{
    public class MeetInfoStringTransformer
    {
        private MeetInfo meet;

        public MeetInfoStringTransformer( MeetInfo meet )
        {
            this.meet = meet;
        }

        public string Serialize()
        {
            // A null list adds an empty row, since string concatenation treats null as empty, and
            // every row, the last included, ends with CRLF; lists [1,2] and [3] followed by two
            // null lists give "1,2\r\n3\r\n\r\n\r\n".
            return meet.BrotherIds?.Join( "," ) + "\r\n" + meet.Room1StudentIds?.Join( "," ) + "\r\n" + meet.Room2StudentIds?.Join( "," ) + "\r\n" + meet.Room3StudentIds?.Join( "," ) + "\r\n";
        }

        public void Deserialize( string serializedData )
        {
            // An empty or missing row leaves its list untouched. int.Parse throws
            // FormatException on any non-numeric id.
            string[] rows = serializedData.Split(new[] {"\r\n"}, StringSplitOptions.None );
            // Split always returns at least one element, so row 0 can be read without a length
            // check.
            if ( rows[ 0 ].Length != 0 )
            {
                meet.BrotherIds = MelnoDex.Utils.UpdateArrayNotZero( meet.BrotherIds, rows[ 0 ].Split( ',' ).Select( int.Parse ).ToArray(), true );
            }
            if ( rows.Length > 1 && rows[ 1 ].Length != 0 )
            {
                meet.Room1StudentIds = MelnoDex.Utils.UpdateArrayNotZero( meet.Room1StudentIds, rows[ 1 ].Split( ',' ).Select( int.Parse ).ToArray(), true );
            }
            if ( rows.Length > 2 && rows[ 2 ].Length != 0 )
            {
                meet.Room2StudentIds = MelnoDex.Utils.UpdateArrayNotZero( meet.Room2StudentIds, rows[ 2 ].Split( ',' ).Select( int.Parse ).ToArray(), true );
            }
            if ( rows.Length > 3 && rows[ 3 ].Length != 0 )
            {
                meet.Room3StudentIds = MelnoDex.Utils.UpdateArrayNotZero( meet.Room3StudentIds, rows[ 3 ].Split( ',' ).Select( int.Parse ).ToArray(), true );
            }
        }

        public void Reset()
        {
            meet.BrotherIds?.Clear();
            meet.Room1StudentIds?.Clear();
            meet.Room2StudentIds?.Clear();
            meet.Room3StudentIds?.Clear();
            // Notifications go out only after all four lists are cleared, so no handler sees a
            // half-reset meet.
            RaisePropertyChangedEvents();
        }

        private void RaisePropertyChangedEvents()
        {
            meet.RaiseUpdatePropertyEvent( "BrotherIds" );
            meet.RaiseUpdatePropertyEvent( "Room1StudentIds" );
            // Besides the four list names, CurrentRoom, SecondRoom and ThirdRoom are notified as
            // well, so anything bound to them is read again after a reset.
            meet.RaiseUpdatePropertyEvent( "CurrentRoom" );
            meet.RaiseUpdatePropertyEvent( "SecondRoom" );
            meet.RaiseUpdatePropertyEvent( "ThirdRoom" );
            meet.RaiseUpdatePropertyEvent( "Room2StudentIds" );
            meet.RaiseUpdatePropertyEvent( "Room3StudentIds" );
        }
    }
}
