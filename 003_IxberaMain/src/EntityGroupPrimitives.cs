/*
 * An entity group whose constructor sets Name to "Primitives" and adds nothing else.
 */
namespace Ixbera.Main
{
    public sealed class EntityGroupPrimitives : EntityGroup
    {
        public EntityGroupPrimitives()
        {
            this.Name = "Primitives";
        }
    }
}
