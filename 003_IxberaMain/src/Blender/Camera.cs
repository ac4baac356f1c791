using Ixbera.Base;
using Ixbera.Base.Data.Persistence;
using static Ixbera.Main.Blender.FileData;
using Ixbera.Main.Blender.Types;

namespace Ixbera.Main.Blender
{
  /// <summary>
  /// A wrapper that associates blender FileBlocks with the camera it represents.
  /// </summary>
  public sealed class Camera : ICamera, INamedObject, IUniqueObject
  {
    // Object member
    public FileBlock ObjectBlock { get; set; }

    // Data member
    public FileBlock CameraBlock { get; set; }

    // Element name
    public string Name { get; set; }

    // Identification
    public UniqueId Id { get; }

    /// <summary>
    /// Constructs a dataless camera with the specified id.
    /// </summary>
    public Camera(UniqueId id)
    {
      // The blocks and name are set afterwards by the converter.
      this.Id = id;
    }
  }
}
