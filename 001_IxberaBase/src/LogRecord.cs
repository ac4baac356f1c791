/*
 * Immutable bundle that Log hands to each ILogWriter: when the message was logged, its category
 * and its text, which may be null.
 */
using System;

namespace Ixbera.Base
{
    public sealed class LogRecord
    {
        public DateTime Timestamp { get; }

        public LogCategory Category { get; }

        public string Content { get; }

        public LogRecord(DateTime timestamp, LogCategory category, string content)
        {
            Timestamp = timestamp;
            Category = category;
            Content = content;
        }
    }
}
