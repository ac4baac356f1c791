/*
 * Fans out log messages to every registered writer: each public method stamps the text with the
 * local time and a category in a new LogRecord, then hands that same record to each writer in
 * registration order. The writer list is static and shared by the whole process. Writers must be
 * registered before messages are sent, because nothing is buffered for writers added later.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace Ixbera.Base
{
    public static class Log
    {
        /// <summary>
        /// A plain list with no locking. A writer that registers or unregisters from inside its
        /// Write changes the list during the foreach, and List then throws.
        /// </summary>
        private static List<ILogWriter> Writers { get; } = new List<ILogWriter>();

        /// <summary>
        /// Because of Conditional, calls to this method are dropped from the caller's build unless
        /// DEBUG is defined there.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Debug(string text)
        {
            LogRecord record = new LogRecord(DateTime.Now, LogCategory.Debug, text);

            foreach (ILogWriter writer in Writers)
            {
                writer.Write(record);
            }
        }

        public static void Report(string text)
        {
            LogRecord record = new LogRecord(DateTime.Now, LogCategory.Report, text);

            foreach (ILogWriter writer in Writers)
            {
                writer.Write(record);
            }
        }

        public static void Warning(string text)
        {
            LogRecord record = new LogRecord(DateTime.Now, LogCategory.Warning, text);

            foreach (ILogWriter writer in Writers)
            {
                writer.Write(record);
            }
        }

        public static void Failure(string text)
        {
            LogRecord record = new LogRecord(DateTime.Now, LogCategory.Failure, text);

            foreach (ILogWriter writer in Writers)
            {
                writer.Write(record);
            }
        }

        public static void Exception(Exception exception)
        {
            // exception must not be null. Each part sits on its own labelled line, and the Message
            // and Stack Trace values start on the line after their label.
            string exceptionInfo = "EXCEPTION\n" + "* Type: " + exception.GetType().FullName + "\n" + "* Source: " + exception.Source + "\n" + "* Message:\n" + exception.Message + "\n" + "* Stack Trace:\n" + exception.StackTrace + "\n";

            LogRecord record = new LogRecord(DateTime.Now, LogCategory.Exception, exceptionInfo);

            foreach (ILogWriter writer in Writers)
            {
                writer.Write(record);
            }
        }

        /// <summary>
        /// Duplicates are kept, so a writer added twice gets each record twice. UnregisterWriter
        /// removes one occurrence per call.
        /// </summary>
        public static void RegisterWriter(ILogWriter writer)
        {
            Writers.Add(writer);
        }

        public static void UnregisterWriter(ILogWriter writer)
        {
            Writers.Remove(writer);
        }
    }
}
