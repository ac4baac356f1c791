/*
 * An entity group whose constructor sets Name to "Gizmos" and adds nothing else.
 */
namespace Ixbera.Main
{
    public sealed class EntityGroupGizmos : EntityGroup
    {
        public EntityGroupGizmos()
        {
            this.Name = "Gizmos";
        }
    }
}
