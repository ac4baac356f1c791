using System;

namespace Ixbera.Base.Math
{
    /// <summary>
    /// Event arguments of ICurve.Modified; they carry no data, handlers query the curve themselves.
    /// </summary>
    public sealed class CurveModifiedArgs : EventArgs
    {
    }
}
