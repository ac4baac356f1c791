/*
 * TextWriter that forwards string Write and WriteLine to the console and reports UTF-8 as its
 * encoding.
 */
using System;
using System.IO;
using System.Text;

namespace Ixbera.Base {
    public sealed class ConsoleWriter : TextWriter {
        public override Encoding Encoding => Encoding.UTF8;

        public override void Write(String text) {
            Console.Write(text);
        }

        public override void WriteLine(String text) {
            Console.WriteLine(text);
        }
    }
}
