using System;
using System.Linq;
using Ixbera.Base.Math;
using Ixbera.Base;
using static Ixbera.Main.Blender.FileData;
using Ixbera.Main.Blender.Types;

namespace Ixbera.Main.Blender
{
  using Object = Ixbera.Main.Blender.Types.Object;
  /// <summary>
  /// A converter used to translate cameras into blender camera objects.
  /// </summary>
  public class CameraConverter
  {
    public string Label { get; }

    /// <summary>
    /// The maximum address created by the converter.
    /// </summary>
    public ulong MaxAddress => BaseAddress + ObjectOffset;

    /// <summary>
    /// The base address of the data being written.
    /// </summary>
    public ulong BaseAddress { get; }

    /// <summary>
    /// The original camera.
    /// </summary>
    private CameraEntity Camera { get; }

    /// <summary>
    /// The offset of the object from the cameraconverter.
    /// </summary>
    private ulong ObjectOffset { get; }

    /// <summary>
    /// Gets the camera data produced by this converter.
    /// </summary>
    public Camera Data { get; }

    /// <summary>
    /// Creates a cameraBlock for writing
    /// </summary>
    private FileBlock CreateCameraBlock()
    {
      var cam = new Types.Camera(Label);

      // Ensure that sensor is inline with Blender
      cam.SensorFit = 1; // horizontal

      if(Camera.ProjectionMode == CameraProjectionMode.Perspective)
      {
        cam.Type = 0; // perspective
      }
      else
      {
        cam.Type = 1; // orthographic
      }

      // Computes focal width
      var fov = Camera.FieldOfView;
      // The horizontal field of view is derived from the vertical one using a 16:9 aspect.
      var aspect = 16.0 / 9.0; // INITIAL ASPECT IS ALWAYS 16:9 -> Hence, vertical fov will bite.
      // Converts degrees to radians; a vertical fov of 90 gives a horizontal fov of about 121.3
      // degrees.
      var hfov = 2.0 * Function.Arctan(aspect * Function.Tan(fov * (Constant.Pi / 180.0) * 0.5)); // Both in radians

      // Focal length from sensor width: lens = sensorX / 2 / tan(hfov / 2).
      cam.Lens       = (float)(cam.SensorX / 2.0 / Function.Tan(hfov * 0.5)); // Compute focal width from horizontal fov & sensor width
      cam.ClipStart  = (float)Camera.NearPlane;
      cam.ClipEnd    = (float)Camera.FarPlane;

      // May need this for optimal representation -> The nearest fit camera mode
      cam.OrthoScale = (float)Camera.OrthographicSize;
      // The camera data block takes the base address; the object block takes the next one.
      return FileBlock.FromData(BaseAddress, cam);

    }

    /// <summary>
    /// Creates an object block.
    /// </summary>
    private FileBlock CreateObjectBlock()
    {
      var objectBlockLocation = BaseAddress;
      var camObject = new Object(Label,
                                 (short)11,
                                 objectBlockLocation);

      var rot       = Camera.Rotation;
      var rotation  = new Real3(0.0,0.0,0.0);

      // Quaternion conversion
      var r = new Quaternion(-Function.Sqrt(2)/2.0,0.0,0.0,Function.Sqrt(2)/2.0);
      // Removes a fixed 90 degree turn about the first axis from the camera rotation before the
      // Euler conversion.
      r = rot * r.Inverted;

      rotation = Quaternion.ToEulerAngles(r.Normalized);


      camObject.Location[0] = (float)Camera.Position.X;
      camObject.Location[1] = (float)Camera.Position.Y;
      camObject.Location[2] = (float)Camera.Position.Z;
      camObject.Rotation[0] = (float)rotation.X;
      camObject.Rotation[1] = (float)rotation.Y;
      camObject.Rotation[2] = (float)rotation.Z;

      return FileBlock.FromData(BaseAddress + ObjectOffset, camObject);
    }
    /// <summary>
    /// Creates a new camera converter using a camera, a base address, and a label.
    /// </summary>
    public CameraConverter(ulong baseAddress, CameraEntity camera, string label)
    {
      Label         = label;
      Camera        = camera;
      BaseAddress   = baseAddress; // Refactor if more blocks are created during Create
      // MaxAddress is BaseAddress + ObjectOffset, so callers should start their next addresses
      // above it.
      ObjectOffset  = 1;            // If we create more than one block for the camera object, this offset needs to increment.
      Data          = new Camera(UniqueId.CreateFromPRNG());
      Data.Name     = label;
      // Built in this order so the object block follows the camera data block.
      Data.CameraBlock  = CreateCameraBlock();
      Data.ObjectBlock  = CreateObjectBlock();
    }
  }
}
