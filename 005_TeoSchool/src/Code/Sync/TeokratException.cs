using System;

namespace TeoSchool.Code.Sync
{
    /// <summary>
    /// An error reported by the sync server in its reply.
    /// </summary>
    public class TeokratException : Exception
    {
        public TeokratException(string message) : base(message)
        {
        }
    }
}
