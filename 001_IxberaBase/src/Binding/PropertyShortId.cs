using System;
using System.Diagnostics.CodeAnalysis;
using Ixbera.Base.Extraction;
using Ixbera.Base.Runtime;
using Ixbera.Base.Text;

namespace Ixbera.Base.Binding
{
   /// <summary>
   /// Stores a locally unique identifier.
   /// </summary>
   [Serializable]
   public sealed class PropertyShortId: Property<ShortId>, IPropertyShortId
   {
   }
}
