using System;

namespace Ixbera.Base.Physics
{
    /// <summary>
    /// Event delegate for updates.
    /// </summary>
    public delegate void RayCastEventHandler(Object sender, RayCastEventArgs e);
}
