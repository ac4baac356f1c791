namespace Ixbera.Main.Protection
{
    /// <summary>
    /// This enumeration specifies, how the software is allowed to be used.
    /// </summary>
    public enum UsageContextCode : ulong
    {
        /// <summary>
        /// This is a placeholder.
        /// </summary>
        None = 0,
        /// <summary>
        /// This software can be used for testing purposes.
        /// </summary>
        Development = 1,
        /// <summary>
        /// This software can be commercially used.
        /// </summary>
        Commercial = 2,
        /// <summary>
        /// This software can be used for educational purposes.
        /// </summary>
        Educational = 3,
        /// <summary>
        /// This software can be used by an individual person.
        /// </summary>
        Individual = 4,
        /// <summary>
        /// This software is for sales demonstration.
        /// </summary>
        Sales = 5,
        /// <summary>
        /// This software is a trial version.
        /// </summary>
        Trial = 6
    }
}
