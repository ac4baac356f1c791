/*
 * Named, uniquely identified camera backed by two FileData blocks: its camera block and its object
 * block.
 */
using Ixbera.Base;

namespace Ixbera.Main.Blender
{
    public interface ICamera : INamedObject, IUniqueObject
    {
        FileData.FileBlock CameraBlock
        {
            get;
        }

        FileData.FileBlock ObjectBlock
        {
            get;
        }
    }
}
