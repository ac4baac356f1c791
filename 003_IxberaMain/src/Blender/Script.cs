using Ixbera.Base;

namespace Ixbera.Main.Blender
{
    /// <summary>
    /// Represents a collection of file-blocks every of which being individually indexable within the blend-file.
    /// </summary>
    public sealed class Script : IScript
    {
        public string Name { get; set; }
        public UniqueId Id { get; }
        public FileData.FileBlock TextBlock { get; set; }
        public FileData.FileBlock[] TextLineBlocks { get; set; }
        public FileData.FileBlock[] DataBlocks { get; set; }

        public Script(UniqueId id)
        {
            Id = id;
        }
    }
}
