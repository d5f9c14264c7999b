using System;

namespace TeoSchool.Code.Sync
{
    /// <summary>
    /// A sync user's rights. Each value has its checkbox "cbAccessRole{value}" in
    /// EditUserRolesWindow, labelled "Роль 1" … "Роль 8".
    /// </summary>
    [Flags]
    public enum AccessRoles
    {
        None = 0,
        Admin = 1,
        Role2 = 2,
        Role3 = 4,
        Role4 = 8,
        Role5 = 16,
        Role6 = 32,
        Role7 = 64,
        Role8 = 128
    }

    public static class AccessRolesExtensions
    {
        public static bool HasRole(this AccessRoles roles, AccessRoles role)
        {
            return (roles & role) == role;
        }
    }
}
