/*
 * Gives access to the files embedded in this assembly: it lists their resource names, opens them
 * as streams, reads them as text or bytes, and copies a set of them to disk. The static
 * constructor caches the assembly and its resource names once, before any member is used.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Ixbera.Main
{
    public static class AssemblyResources
    {
        private static readonly Assembly _thisAssembly;
        private static readonly string[] _embeddedFilenames;

        public static IEnumerable<string> EmbeddedFilenames
        {
            get
            {
                return _embeddedFilenames;
            }
        }

        /// <summary>
        /// Returns null for a name that is not embedded; the caller owns the stream and must
        /// dispose it.
        /// </summary>
        public static Stream GetFileStream(string filename)
        {
            return _thisAssembly.GetManifestResourceStream(filename);
        }

        /// <summary>
        /// StreamReader reads as UTF-8 unless a byte order mark says otherwise; an unknown name
        /// gives a null stream, and the reader constructor then throws ArgumentNullException.
        /// </summary>
        public static string ReadTextFile(string filename)
        {
            using (Stream fileStream = _thisAssembly.GetManifestResourceStream(filename))
            {
                using (StreamReader reader = new StreamReader(fileStream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public static byte[] ReadBinaryFile(string filename)
        {
            using (Stream fileStream = _thisAssembly.GetManifestResourceStream(filename))
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    fileStream.CopyTo(memoryStream);
                    return memoryStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Each name serves both as the resource name and as a path relative to targetPath. A name
        /// with no directory separator has an empty directory part, so its subdirectory is the
        /// target itself; existing files are overwritten.
        /// </summary>
        public static void CopyFiles(IEnumerable<string> sourceFilenames, string targetPath)
        {
            DirectoryInfo targetDirectory = new DirectoryInfo(targetPath);
            if (!targetDirectory.Exists)
            {
                targetDirectory.Create();
            }
            foreach (string sourceFilename in sourceFilenames)
            {
                DirectoryInfo subDirectory = new DirectoryInfo(Path.Combine(targetDirectory.FullName, Path.GetDirectoryName(sourceFilename)));
                if (!subDirectory.Exists)
                {
                    subDirectory.Create();
                }
                string targetFilename = Path.Combine(targetDirectory.FullName, sourceFilename);
                byte[] fileBytes = AssemblyResources.ReadBinaryFile(sourceFilename);
                File.WriteAllBytes(targetFilename, fileBytes);
            }
        }

        static AssemblyResources()
        {
            _thisAssembly = typeof(AssemblyResources).Assembly;
            _embeddedFilenames = _thisAssembly.GetManifestResourceNames();
        }
    }
}
