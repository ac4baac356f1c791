namespace Ixbera.Main.Analysis
{
    /// <summary>
    /// Solidification is zero and is therefore the default criterion.
    /// </summary>
    public enum TerminationCriterionCode : ulong
    {
        Solidification, // Simulation reached a certain percentage of solidified castings.
        Time            // Simulation reached provided time limit.
    }
}
