/*
 * Lists the kinds of network request as an unsigned 64-bit enumeration.
 */
namespace Ixbera.Base.Network
{
    /// <summary>
    /// Network transaction types.
    /// </summary>
    public enum DataTransaction : ulong
    {
        /// <summary>
        /// Values are implicit, so ManageSession is 0 and RemoveTenant is 12; inserting or
        /// reordering members renumbers all later ones.
        /// </summary>
        ManageSession,
        FetchUser,
        FetchLicense,
        FetchTenant,
        CreateUser,
        CreateLicense,
        CreateTenant,
        ModifyUser,
        ModifyLicense,
        ModifyTenant,
        RemoveUser,
        RemoveLicense,
        RemoveTenant
    }
}
