namespace Ixbera.Base.Scripting
{
    /// <summary>
    /// Access to the buffered output.
    /// </summary>
    public interface IConsoleBuffer
    {
        /// <summary>
        /// When enabled the current content isn't changed.
        /// </summary>
        bool Freeze { get; set; }

        /// <summary>
        /// Size of the buffer.
        /// </summary>
        int Size { get; }

        /// <summary>
        /// Read next item in buffer.
        /// </summary>
        ConsoleBufferItem Read();

        /// <summary>
        /// Writes new item to buffer.
        /// </summary>
        void Write(ConsoleBufferItem item);
    }
}
