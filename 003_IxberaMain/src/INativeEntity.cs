using Ixbera.Base.Binding;

namespace Ixbera.Main
{
    /// <summary>
    /// Contract of an entity whose values live in a native object.
    /// </summary>
    public interface INativeEntity : IEntity, ISharedObject
    {
    }
}
