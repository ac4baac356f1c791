/*
 * An entity group whose constructor sets Name to "Runners" and adds nothing else.
 */
namespace Ixbera.Main
{
    public sealed class EntityGroupRunners : EntityGroup
    {
        public EntityGroupRunners()
        {
            this.Name = "Runners";
        }
    }
}
