/*
 * Quantities a simulation log can record, from progress and temperatures to solver figures and
 * per-stage overhead times; the thirteen values run from zero to twelve as ulong.
 */
namespace Ixbera.Main.Analysis
{
    public enum SimulationLogValueEnum : ulong
    {
        SimulationProgress,
        TemperatureAtLocation,
        TemperatureInDomain,
        HighestThermalDiffusivity,
        HighestCourantNumber,
        ProcessTimeIncrement,
        ProcessTimeElapsed,
        SolverIterations,
        SolverResidual,
        OverheadEquationSetup,
        OverheadNumericalSolution,
        OverheadPostProcessing,
        OverheadTimeStep
    }
}
