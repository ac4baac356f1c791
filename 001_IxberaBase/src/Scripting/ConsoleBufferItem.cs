using System;

namespace Ixbera.Base.Scripting
{
    /// <summary>
    /// One line of console output with its kind and the time it was written.
    /// </summary>
    public sealed class ConsoleBufferItem
    {
        public ConsoleInfoType Type { get; }

        public DateTime Timestamp { get; }

        public string Text { get; }

        public override string ToString()
        {
            return Text;
        }

        public ConsoleBufferItem(ConsoleInfoType type, string text)
        {
            Type = type;
            Timestamp = DateTime.Now;
            Text = text ?? string.Empty;
        }
    }
}
