/*
 * Lists status codes as an unsigned 64-bit enumeration: the first five are numbered implicitly
 * from zero, and the rest have explicit values grouped by hundreds.
 */
namespace Ixbera.Base.Network
{
    /// <summary>
    /// Root error codes.
    /// </summary>
    public enum ErrorCode : ulong
    {
        /// <summary>
        /// None is 0, the default value of any unset ErrorCode, and the next four take 1 through 4.
        /// </summary>
        None,
        ServerConnectionFailed,
        ServerUnresponsive,
        AccessDenied,
        ServerStateInvalid,


        /// <summary>
        /// User and Session related exceptions.
        /// </summary>
        AuthenticationFailed = 1100,
        AuthenticationRedundant = 1101,
        AuthenticationMissing = 1102,
        /// <summary>
        /// Licence and tenant codes share the 1200s, while 1300 and 1400 hold the session and user
        /// codes.
        /// </summary>
        LicenseNotFound = 1200,
        LicenseLocked = 1201,
        TenantNotFound = 1202,
        LicenseInvalid = 1203,
        LicenseOccupied = 1204,
        SessionInvalid = 1300,
        UserNotFound = 1400,

        /// <summary>
        /// Database requests related exceptions.
        /// </summary>
        DatabaseInternalException = 200,
        /// <summary>
        /// Database codes use the 200s, below the authentication group even though they are
        /// declared after it, and the tens digit separates holder, user and identifier errors.
        /// </summary>
        DatabaseInvalidRecord = 201,
        DatabaseHolderAmbiguousBusinessName = 210,
        DatabaseHolderAmbiguousContactEmail = 211,
        DatabaseHolderAmbiguousAdminLogin = 212,
        DatabaseUserAmbiguousEmail = 220,
        DatabaseUserAmbiguousLogin = 221,
        DatabaseUserInvalidLogin = 222,
        DatabaseUserInvalidPassword = 223,
        DatabaseInvalidTenantId = 230,
        DatabaseInvalidAccountId = 231,
        DatabaseInvalidLicenseId = 232,
        DatabaseInvalidSystemId = 233
    }
}
