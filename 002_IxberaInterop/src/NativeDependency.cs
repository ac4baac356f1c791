/*
 * Holds the native library file names used as DllImport targets. They are constants because
 * attribute arguments need compile-time values.
 */
namespace Ixbera.Interop
{
    public static class NativeDependency
    {
        public const string Analysis = "Ixbera.Analysis.dll";
        public const string Common = "Ixbera.Common.dll";
        public const string Engine = "Ixbera.Engine.dll";
        public const string Geometry = "Ixbera.Geometry.dll";
    }
}
