using System.Diagnostics.CodeAnalysis;

namespace Ixbera.Base.Async
{
    /// <summary>
    /// Represents the method that handles coroutine clock tick events.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event arguments.</param>
    public delegate void CoroutineClockTickHandler(object sender, CoroutineClockTickArgs e);
}
