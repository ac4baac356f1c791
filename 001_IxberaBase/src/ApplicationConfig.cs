/*
 * Returns a new DirectoryInfo under local application data on each read; constructing it creates
 * nothing.
 */
using System;
using System.IO;

namespace Ixbera.Base {
    public static class ApplicationConfig {
        public static DirectoryInfo LocalDataDirectory => new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Ixbera"));
    }
}
