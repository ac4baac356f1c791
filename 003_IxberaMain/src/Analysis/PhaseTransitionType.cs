/*
 * Modes for a phase transition, held as ulong values zero to three.
 */
namespace Ixbera.Main.Analysis
{
    public enum PhaseTransitionType : ulong
    {
        Disabled,
        Linear,
        Sigmoid,
        Custom
    }
}
