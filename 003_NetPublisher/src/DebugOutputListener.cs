/*
 * Turns trace output into events: every Write raises DebugMessage with the text, and WriteLine
 * adds CRLF before going through Write.
 */
using System;
using System.Diagnostics;

namespace NetPublisher
{
    public class DebugOutputListener : TraceListener
    {
        public event EventHandler<DebugMessageArgs> DebugMessage;

        public override void Write(string message)
        {
            // Copying to a local keeps an unsubscribe between the null check and the call from
            // nulling the handler.
            var handler = DebugMessage;
            if (handler != null) {
                var args = new DebugMessageArgs {Message = message};
                handler(this, args);
            }
        }

        public override void WriteLine(string message)
        {
            Write(message + "\r\n");
        }
    }
}
