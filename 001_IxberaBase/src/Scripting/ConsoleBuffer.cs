using System.Collections.Concurrent;

namespace Ixbera.Base.Scripting
{
    /// <summary>
    /// First-in first-out store of console output; writers may be on any thread.
    /// </summary>
    public sealed class ConsoleBuffer : IConsoleBuffer
    {
        private ConcurrentQueue<ConsoleBufferItem> Items { get; } = new ConcurrentQueue<ConsoleBufferItem>();

        /// <summary>
        /// While frozen, Read returns nothing; items written meanwhile are kept for later.
        /// </summary>
        public bool Freeze { get; set; }

        public int Size => Items.Count;

        /// <summary>
        /// Returns null when the buffer is empty or frozen.
        /// </summary>
        public ConsoleBufferItem Read()
        {
            ConsoleBufferItem item;
            return !Freeze && Items.TryDequeue(out item) ? item : null;
        }

        public void Write(ConsoleBufferItem item)
        {
            Items.Enqueue(item);
        }
    }
}
