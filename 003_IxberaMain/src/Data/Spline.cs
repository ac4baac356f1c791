using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Text;

namespace Ixbera.Main.Data
{
  /// <summary>
  /// An event type that is dispatched when a spline is modified.
  /// </summary>
  public sealed class SplineModifiedArgs: EventArgs
  {
    /// <summary>
    /// The parameter range and knot count describe the spline after the change.
    /// </summary>
    public double ParameterMin { get; }

    public double ParameterMax { get; }

    public ulong KnotCount { get; }

    public SplineModifiedArgs(double parameterMin, double parameterMax, ulong knotCount)
    {
      ParameterMin = parameterMin;
      ParameterMax = parameterMax;
      KnotCount    = knotCount;
    }
  }

  /// <summary>
  /// An event that gets dispatched when a knot in a spline is modified.
  /// </summary>
  public sealed class SplineKnotModifiedArgs : EventArgs
  {
    /// <summary>
    /// Carries no data; handlers must query the spline themselves.
    /// </summary>
    public SplineKnotModifiedArgs()
    {
    }
  }
}
