/*
 * Contract for an archived, hierarchical, shareable entity that carries a text description and a
 * thumbnail texture, each also exposed through a property object.
 */
using Ixbera.Base.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Analysis
{
    public interface IArchiveEntity : IHierarchicalEntity, ISharedObject
    {
        string Description
        {
            get; set;
        }

        IPropertyString DescriptionProperty
        {
            get;
        }

        ITexture2d Thumbnail
        {
            get; set;
        }

        IPropertyEntity ThumbnailProperty
        {
            get;
        }
    }
}
