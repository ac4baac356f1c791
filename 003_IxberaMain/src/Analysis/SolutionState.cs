/*
 * Two-state ulong enum that marks a computed result as outdated or ready.
 */
namespace Ixbera.Main.Analysis
{
    public enum SolutionState : ulong
    {
        Outdated,
        Ready
    }

}
