namespace Ixbera.Interop.Common.Async
{
    using Ixbera.Base.Async;

    /// <summary>
    /// Execution state whose progress, result and status are held by a native object.
    /// </summary>
    public interface INativeExecution : IExecution
    {
    }
}
