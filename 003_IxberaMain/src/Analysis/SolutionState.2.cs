namespace Ixbera.Main.Analysis
{
    /// <summary>
    /// Defines possible states of temperature distribution entity.
    /// </summary>
    public enum SolutionState : ulong
    {
        /// <summary>
        /// Not available, not enough provided input data or calculation in progress.
        /// </summary>
        Uninitialized,

        /// <summary>
        /// Shown result doesn't correspond with current settings: iterations performed only partially or provided input data changed since last calculation loop.
        /// </summary>
        Outdated,

        /// <summary>
        /// Results of current settings are shown; no further calculation is needed.
        /// </summary>
        Ready
    }
}
