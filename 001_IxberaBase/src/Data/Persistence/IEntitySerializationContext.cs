/*
 * Serialization context passed to entity callbacks. It exposes a byte Buffer and a Binary flag,
 * and offers Serialize overloads for the same set of types that IEntityDeserializationContext
 * reads.
 */
namespace Ixbera.Base.Data.Persistence
{
    using Ixbera.Base.Binding;

    public interface IEntitySerializationContext
    {

        byte[] Buffer { get; }

        bool Binary { get; }

        /// <summary>
        /// As in the deserializing context, the overload is picked from the argument's static type
        /// at compile time. Pass each instance typed as one listed interface, or the call will not
        /// resolve, or will be ambiguous if it matches two unrelated ones.
        /// </summary>
        void Serialize(IEntityList instance);

        void Serialize(IPropertyAlignedBox instance);

        void Serialize(IPropertyColor instance);

        void Serialize(IPropertyEntity instance);

        void Serialize(IPropertyEnumeration instance);

        void Serialize(IPropertyInteger instance);

        void Serialize(IPropertyInteger2 instance);

        void Serialize(IPropertyInteger2x2 instance);

        void Serialize(IPropertyInteger3 instance);

        void Serialize(IPropertyInteger3x3 instance);

        void Serialize(IPropertyInteger4 instance);

        void Serialize(IPropertyInteger4x4 instance);

        void Serialize(IPropertyLogical instance);

        void Serialize(IPropertyNatural instance);

        void Serialize(IPropertyNatural2 instance);

        void Serialize(IPropertyNatural2x2 instance);

        void Serialize(IPropertyNatural3 instance);

        void Serialize(IPropertyNatural3x3 instance);

        void Serialize(IPropertyNatural4 instance);

        void Serialize(IPropertyNatural4x4 instance);

        void Serialize(IPropertyPassword instance);

        void Serialize(IPropertyQuaternion instance);

        void Serialize(IPropertyReal instance);

        void Serialize(IPropertyReal2 instance);

        void Serialize(IPropertyReal2x2 instance);

        void Serialize(IPropertyReal3 instance);

        void Serialize(IPropertyReal3x3 instance);

        void Serialize(IPropertyReal4 instance);

        void Serialize(IPropertyReal4x4 instance);

        void Serialize(IPropertyShortId instance);

        void Serialize(IPropertyString instance);

        void Serialize(IPropertyUniqueId instance);

        void Serialize(IPropertyVersion instance);

        /// <summary>
        /// This method takes the byte array with a separate int count, whereas its deserializing
        /// counterpart returns a ulong.
        /// </summary>
        void ExperimentalSerializeBLOB(byte[] data, int count);

    }
}
