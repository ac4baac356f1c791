/*
 * How logged values are reduced: minimum, maximum or average, held as ulong.
 */
namespace Ixbera.Main.Analysis
{
    public enum SimulationLogAggregationEnum : ulong
    {
        Minimum,
        Maximum,
        Average
    }
}
