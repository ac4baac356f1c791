using Ixbera.Base;

namespace Ixbera.Main
{
    /// <summary>
    /// Contract of a unique object.
    /// </summary>
    public interface IUniqueObject
    {
        /// <summary>
        /// Gets the unique identifier of the object.
        /// </summary>
        UniqueId Id
        { get; }
    }
}
