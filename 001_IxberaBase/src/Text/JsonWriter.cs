using System;
using System.IO;
using System.Text;

namespace Ixbera.Base.Text
{
    /// <summary>
    /// Writes indented JSON text to a stream, each member as a name and its value in one call.
    /// </summary>
    public sealed class JsonWriter : IDisposable
    {
        private Newtonsoft.Json.JsonTextWriter Writer { get; }

        public void WriteStartObject() => Writer.WriteStartObject();

        public void WriteStartObject(string name)
        {
            Writer.WritePropertyName(name);
            Writer.WriteStartObject();
        }

        public void WriteEndObject() => Writer.WriteEndObject();

        public void WriteStartArray(string name)
        {
            Writer.WritePropertyName(name);
            Writer.WriteStartArray();
        }

        public void WriteEndArray() => Writer.WriteEndArray();

        /// <summary>
        /// Writes a string element of the array that is open.
        /// </summary>
        public void WriteString(string value) => Writer.WriteValue(value);

        public void WriteString(string name, string value)
        {
            Writer.WritePropertyName(name);
            Writer.WriteValue(value);
        }

        public void WriteNumber(string name, long value)
        {
            Writer.WritePropertyName(name);
            Writer.WriteValue(value);
        }

        public void WriteNumber(string name, ulong value)
        {
            Writer.WritePropertyName(name);
            Writer.WriteValue(value);
        }

        public void WriteNumber(string name, double value)
        {
            Writer.WritePropertyName(name);
            Writer.WriteValue(value);
        }

        public void WriteBoolean(string name, bool value)
        {
            Writer.WritePropertyName(name);
            Writer.WriteValue(value);
        }

        public void Flush() => Writer.Flush();

        /// <summary>
        /// Leaves the stream open, so its content can still be copied after the writer is gone.
        /// </summary>
        public void Dispose() => Writer.Close();

        public JsonWriter(Stream stream)
        {
            Writer = new Newtonsoft.Json.JsonTextWriter(new StreamWriter(stream, new UTF8Encoding(false)))
            {
                Formatting = Newtonsoft.Json.Formatting.Indented,
                CloseOutput = false,
            };
        }
    }
}
