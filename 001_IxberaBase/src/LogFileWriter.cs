/*
 * Writes each LogRecord to a UTF-8 file laid out in two columns, with timestamp and category
 * beside the content, and flushes after every record.
 */
using System;
using System.Text;
using System.IO;
using Ixbera.Base.Text;

namespace Ixbera.Base
{
    public class LogFileWriter : ILogWriter
    {
        private static readonly int[] Width = { 20, 128 };

        private StreamWriter Writer { get; }

        public void Write(LogRecord record)
        {
            // Writer stays null when the constructor could not open the file, and records are then
            // dropped silently.
            if (Writer == null)
            {
                return;
            }

            string content = Format.Columns(Width, $"{record.Timestamp:yy-MM-dd HH:mm:ss}\n({record.Category})", (record.Content ?? string.Empty));

            Writer.Write(content);
            Writer.Flush();
        }

        public LogFileWriter(string filepath)
        {
            try
            {
                // Passing false truncates any existing file rather than appending to it.
                Writer = new StreamWriter(filepath, false, System.Text.Encoding.UTF8);
            }
            catch (Exception exception)
            {
                Log.Exception(exception);
            }
        }
    }
}
