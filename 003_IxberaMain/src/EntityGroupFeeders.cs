/*
 * An entity group whose constructor sets Name to "Feeders" and adds nothing else.
 */
namespace Ixbera.Main
{
    public sealed class EntityGroupFeeders : EntityGroup
    {
        public EntityGroupFeeders()
        {
            this.Name = "Feeders";
        }
    }
}
