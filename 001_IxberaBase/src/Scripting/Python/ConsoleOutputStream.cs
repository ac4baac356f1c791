/*
 * Receives the engine's output or error bytes, decodes them as UTF-8 as they arrive, drops
 * carriage returns and gathers text until a newline, so a line split across several Write calls
 * still ends up as one buffer item.
 */
using System.IO;
using System.Text;

namespace Ixbera.Base.Scripting.Python
{
    /// <summary>
    /// Stream that the script engine writes its output to; each finished line becomes one item of
    /// the console buffer. Flush hands over an unfinished line as well.
    /// </summary>
    internal sealed class ConsoleOutputStream : MemoryStream
    {
        private IConsoleBuffer Buffer { get; }

        private ConsoleInfoType Type { get; }

        /// <summary>
        /// Kept across calls so that a multi-byte UTF-8 character split between two writes is
        /// decoded once its last byte arrives.
        /// </summary>
        private Decoder Decoder { get; } = Encoding.UTF8.GetDecoder();

        private StringBuilder Line { get; } = new StringBuilder();

        public override void Write(byte[] bytes, int offset, int count)
        {
            var chars = new char[Decoder.GetCharCount(bytes, offset, count)];
            Decoder.GetChars(bytes, offset, count, chars, 0);
            foreach (var ch in chars)
            {
                if (ch == '\n')
                {
                    Buffer.Write(new ConsoleBufferItem(Type, Line.ToString()));
                    Line.Clear();
                }
                else if (ch != '\r')
                {
                    Line.Append(ch);
                }
            }
        }

        /// <summary>
        /// Routes single bytes through Write so the decoder and line state stay shared.
        /// </summary>
        public override void WriteByte(byte value) => Write(new[] { value }, 0, 1);

        public override void Flush()
        {
            if (Line.Length > 0)
            {
                Buffer.Write(new ConsoleBufferItem(Type, Line.ToString()));
                Line.Clear();
            }
        }

        public ConsoleOutputStream(IConsoleBuffer buffer, ConsoleInfoType type)
        {
            Buffer = buffer;
            Type = type;
        }
    }
}
