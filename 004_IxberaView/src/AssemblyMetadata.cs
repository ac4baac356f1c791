/*
 * Describes the view assembly: its name, an identifier computed from that name, the loaded
 * assembly itself and a fixed product version.
 */
using Ixbera.Base;

using System;
using System.Reflection;

namespace Ixbera.View
{
    public static class AssemblyMetadata
    {
        public const string Name = "Ixbera.View";
        /// <summary>
        /// Derived from the Name text, so changing Name changes the identifier.
        /// </summary>
        public static UniqueId Id { get; } = UniqueId.CreateFromText(Name);
        public static Assembly Reference { get; } = typeof(AssemblyMetadata).Assembly;
        public static ProductVersion Version { get; } = new ProductVersion(1, 1, 2722, ProductEdition.Development, ProductStage.Stable, ProductPlatform.Windows);
    }
}
