/*
 * Named, uniquely identified script backed by one text block plus arrays of text line blocks and
 * data blocks.
 */
using Ixbera.Base;

namespace Ixbera.Main.Blender
{
    public interface IScript : INamedObject, IUniqueObject
    {
        FileData.FileBlock TextBlock
        {
            get;
        }

        FileData.FileBlock[] TextLineBlocks
        {
            get;
        }

        FileData.FileBlock[] DataBlocks
        {
            get;
        }
    }
}
