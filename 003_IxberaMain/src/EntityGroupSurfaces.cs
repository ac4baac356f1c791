/*
 * An entity group whose constructor sets Name to "Surfaces" and adds nothing else.
 */
namespace Ixbera.Main
{
    public sealed class EntityGroupSurfaces : EntityGroup
    {
        public EntityGroupSurfaces()
        {
            this.Name = "Surfaces";
        }
    }
}
