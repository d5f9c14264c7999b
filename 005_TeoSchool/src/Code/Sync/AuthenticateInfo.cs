using System;

namespace TeoSchool.Code.Sync
{
    /// <summary>
    /// The sync server's answer to sync/auth. A missing Token means the sign-in failed: then
    /// either NeedRegister is set (the e-mail is unknown) or Error says why.
    /// </summary>
    public class AuthenticateInfo
    {
        public string Token { get; set; }
        public string Name { get; set; }
        public Guid UserId { get; set; }
        public AccessRoles Roles { get; set; }
        public bool NeedRegister { get; set; }
        public string Error { get; set; }
    }
}
