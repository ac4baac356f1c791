using System.IO;

namespace Ixbera.Main
{
    /// <summary>
    /// Contract of a persistent instance.
    /// </summary>
    public interface IPersistant
    {
        /// <summary>
        /// Serializes the object instance.
        /// </summary>
        void Serialize(BinaryWriter writer);

        /// <summary>
        /// Deserializes the object instance.
        /// </summary>
        void Deserialize(BinaryReader writer);
    }
}
