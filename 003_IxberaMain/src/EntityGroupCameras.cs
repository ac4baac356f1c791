/*
 * An entity group whose constructor sets Name to "Cameras" and adds nothing else.
 */
namespace Ixbera.Main
{
    public sealed class EntityGroupCameras : EntityGroup
    {
        public EntityGroupCameras()
        {
            this.Name = "Cameras";
        }
    }
}
