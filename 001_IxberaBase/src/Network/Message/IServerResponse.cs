namespace Ixbera.Base.Network.Message
{
    /// <summary>
    /// Error carries the outcome; None, value zero, means no error.
    /// </summary>
    public interface IServerResponse
    {
        /// <summary>
        /// Status report.
        /// </summary>
        ErrorCode Error { get; set; }
    }
}
