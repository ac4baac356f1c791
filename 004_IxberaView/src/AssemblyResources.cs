/*
 * Reads and extracts the resources embedded in this assembly. The static constructor captures the
 * assembly and its manifest resource names once. The read methods open a resource by its exact
 * manifest name, and CopyFiles uses ReadBinaryFile to write each named resource into a directory
 * tree under a target path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Ixbera.View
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
        /// The caller owns and must dispose the returned stream; GetManifestResourceStream returns
        /// null when no resource has that name.
        /// </summary>
        public static Stream GetFileStream(string filename)
        {
            return _thisAssembly.GetManifestResourceStream(filename);
        }

        public static string ReadTextFile(string filename)
        {
            // For an unknown name the stream is null and the StreamReader constructor throws
            // ArgumentNullException.
            using (Stream stream = _thisAssembly.GetManifestResourceStream(filename))
            {
                using (StreamReader streamReader = new StreamReader(stream))
                {
                    return streamReader.ReadToEnd();
                }
            }
        }

        public static byte[] ReadBinaryFile(string filename)
        {
            using (Stream stream = _thisAssembly.GetManifestResourceStream(filename))
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    stream.CopyTo(memoryStream);
                    return memoryStream.ToArray();
                }
            }
        }

        public static void CopyFiles(IEnumerable<string> sourceFilenames, string targetPath)
        {
            DirectoryInfo targetDirectory = new DirectoryInfo(targetPath);

            // Ensure that target directory exists

            if (targetDirectory.Exists == false)
            {
                targetDirectory.Create();
            }

            // Iterate through filenames

            foreach (var filename in sourceFilenames)
            {
                // Ensure that target sub-directory exists

                DirectoryInfo subDirectory = new DirectoryInfo(Path.Combine(targetDirectory.FullName, Path.GetDirectoryName(filename)));

                if (subDirectory.Exists == false)
                {
                    subDirectory.Create();
                }

                // Create target file

                var fullFilename = Path.Combine(targetDirectory.FullName, filename);
                // The same string serves as the manifest resource name and as the relative target
                // path, so each name must be both.
                var buffer = ReadBinaryFile(filename);
                File.WriteAllBytes(fullFilename, buffer);
            }
        }

        /// <summary>
        /// Runs once before first use, so EmbeddedFilenames lists the manifest names as read at
        /// type initialization.
        /// </summary>
        static AssemblyResources()
        {
            _thisAssembly = typeof(AssemblyResources).Assembly;
            _embeddedFilenames = _thisAssembly.GetManifestResourceNames();
        }
    }
}
