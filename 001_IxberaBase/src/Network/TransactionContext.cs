namespace Ixbera.Base.Network
{
    /// <summary>
    /// Context of transaction error or success.
    /// </summary>
    public enum TransactionContext : ulong
    {
        /// <summary>
        /// Scenario related to user.
        /// </summary>
        User,

        /// <summary>
        /// Scenario related to tenant.
        /// </summary>
        Tenant,

        /// <summary>
        /// Scenario related to global service.
        /// </summary>
        Global
    }
}
