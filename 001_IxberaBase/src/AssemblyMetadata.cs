/*
 * Fixed identity of this assembly: its name, an id derived from that name text, the loaded
 * Assembly object and a constant version record.
 */
using System;
using System.Reflection;

namespace Ixbera.Base {
    public static class AssemblyMetadata {
        public const String Name = "Ixbera.Base";

        public static UniqueId Id { get; } = UniqueId.CreateFromText(Name);

        public static Assembly Reference { get; } = typeof(AssemblyMetadata).Assembly;

        public static ProductVersion Version { get; } = new ProductVersion(1ul, 1ul, 2722ul, ProductEdition.None, ProductStage.Stable, ProductPlatform.Windows);
    }
}
