using System;

namespace TeoSchool.Code.Sync
{
    /// <summary>
    /// A user of the congregation on the sync server, as listed, registered and updated by an
    /// administrator. Error is filled when the server refuses the change.
    /// </summary>
    public class UserInfo
    {
        public Guid Uid { get; set; }
        public string Name { get; set; }
        public AccessRoles Roles { get; set; }
        public int? StudentId { get; set; }
        public bool IsDeleted { get; set; }
        public string Error { get; set; }
    }
}
