/*
 * Event data carrying one chunk of trace text to debug-output subscribers.
 */
using System;

namespace NetPublisher
{
    public class DebugMessageArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
