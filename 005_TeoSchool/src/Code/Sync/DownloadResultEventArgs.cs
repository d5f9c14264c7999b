/*
 * Reports a sync outcome: the update count, or null with an Error message.
 */
using System;

namespace TeoSchool.Code.Sync
{
    public class DownloadResultEventArgs : EventArgs
    {
        public int? UpdateCount { get; set; }
        public string Error { get; set; }
    }
}
