namespace Ixbera.Base.Network
{
    /// <summary>
    /// Types of user roles.
    /// </summary>
    public enum UserRole : ulong
    {
        /// <summary>
        /// Values follow declaration order from zero; reordering changes stored roles.
        /// </summary>
        TenantUser,
        TenantAdmin,
        DatabaseAdmin,
        DatabaseOwner
    }
}
