/*
 * Deserialization context passed to entity callbacks. It exposes the archive manifest and a raw
 * byte buffer, and offers one Deserialize overload for IEntityList and one for each property
 * interface, each taking the target instance.
 */
namespace Ixbera.Base.Data.Persistence
{
    using Ixbera.Base.Binding;

    public interface IEntityDeserializationContext
    {

        IArchiveManifest Manifest { get; }

        byte[] Buffer { get; }

        /// <summary>
        /// The overload is chosen at compile time from the argument's static type. An instance
        /// typed as a wider interface therefore matches none of these overloads. An object
        /// implementing two unrelated listed interfaces makes the call ambiguous unless it is cast
        /// to one of them.
        /// </summary>
        void Deserialize(IEntityList instance);

        void Deserialize(IPropertyAlignedBox instance);

        void Deserialize(IPropertyColor instance);

        void Deserialize(IPropertyEntity instance);

        void Deserialize(IPropertyEnumeration instance);

        void Deserialize(IPropertyInteger instance);

        void Deserialize(IPropertyInteger2 instance);

        void Deserialize(IPropertyInteger2x2 instance);

        void Deserialize(IPropertyInteger3 instance);

        void Deserialize(IPropertyInteger3x3 instance);

        void Deserialize(IPropertyInteger4 instance);

        void Deserialize(IPropertyInteger4x4 instance);

        void Deserialize(IPropertyLogical instance);

        void Deserialize(IPropertyNatural instance);

        void Deserialize(IPropertyNatural2 instance);

        void Deserialize(IPropertyNatural2x2 instance);

        void Deserialize(IPropertyNatural3 instance);

        void Deserialize(IPropertyNatural3x3 instance);

        void Deserialize(IPropertyNatural4 instance);

        void Deserialize(IPropertyNatural4x4 instance);

        void Deserialize(IPropertyPassword instance);

        void Deserialize(IPropertyQuaternion instance);

        void Deserialize(IPropertyReal instance);

        void Deserialize(IPropertyReal2 instance);

        void Deserialize(IPropertyReal2x2 instance);

        void Deserialize(IPropertyReal3 instance);

        void Deserialize(IPropertyReal3x3 instance);

        void Deserialize(IPropertyReal4 instance);

        void Deserialize(IPropertyReal4x4 instance);

        void Deserialize(IPropertyShortId instance);

        void Deserialize(IPropertyString instance);

        void Deserialize(IPropertyUniqueId instance);

        void Deserialize(IPropertyVersion instance);

        /// <summary>
        /// Unlike the typed overloads, this method takes a raw byte array and returns a ulong.
        /// </summary>
        ulong ExperimentalDeserializeBLOB(byte[] data);

    }
}
