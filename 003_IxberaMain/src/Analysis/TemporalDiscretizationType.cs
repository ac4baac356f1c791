/*
 * Ways to choose time steps, held as ulong: Adaptive is zero, Predefined three.
 */
namespace Ixbera.Main.Analysis
{
    public enum TemporalDiscretizationType : ulong
    {
        Adaptive,
        Constant,
        Increasing,
        Predefined
    }
}
