/*
 * An entity group whose constructor sets Name to "Parts" and adds nothing else.
 */
namespace Ixbera.Main
{
    public sealed class EntityGroupParts : EntityGroup
    {
        public EntityGroupParts()
        {
            this.Name = "Parts";
        }
    }
}
