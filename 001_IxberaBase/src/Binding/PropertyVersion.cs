using System.Diagnostics.CodeAnalysis;
using Ixbera.Base.Extraction;
using Ixbera.Base.Runtime;

namespace Ixbera.Base.Binding
{
    /// <summary>
    /// Stores a product version identifier.
    /// </summary>
    public sealed class PropertyVersion: Property<ProductVersion>, IPropertyVersion
    {
    }
}
