/*
 * Wraps a native shape sampler built from a subdomain id, a design shape, three dense fields and a
 * regular grid layout, and runs it as a task. The input constructor passes each argument's native
 * handle to the native Instantiate. A null argument therefore throws a NullReferenceException
 * before any native object exists. Both constructors end in the handle constructor. Start returns
 * a ParallelTask whose delegate calls the native Start with this object's handle and a new
 * TaskInfo.
 */
namespace Ixbera.Interop.Geometry.Cascade
{
  using System;
  using System.Runtime.InteropServices;
  using Ixbera.Base;
  using Ixbera.Base.Async;
  using Ixbera.Base.Math;
  using Ixbera.Interop.Common;
  using Ixbera.Interop.Common.Threading;
  using Ixbera.Main.Cascade;
  using Ixbera.Main.Data;

  public class ShapeSampler : SharedObject, IShapeSampler
  {
    private static class Native
    {
      public const string TypePrefix = "Ixbera_Geometry_Cascade_ShapeSampler_";

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix+"Start")]
      public static extern void Start(IntPtr handleSelf, IntPtr handleTaskInfo);
      
      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix+"Instantiate")]
      public static extern IntPtr Instantiate(
        UniqueId subdomainId,
        IntPtr handleSubdomainShape,
        IntPtr handleSubdomainField,
        IntPtr handleProximityField,
        IntPtr handleDisplacementField,
        IntPtr handleGridLayout);

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix+"Upcast")]
      public static extern IntPtr Upcast(IntPtr handleSelf);
    }

    public IntPtr NativeHandle { get; }

    public ITask Start()
    {
      var taskInfo = new TaskInfo();

      return new ParallelTask("Executing Shape Sampler", taskInfo, info => { Native.Start(NativeHandle, taskInfo.NativeHandle); });
    }

    public ShapeSampler(
      UniqueId subdomainId,
      IDesignShape subdomainShape,
      IDenseDataField<UniqueId> subdomainField,
      IDenseScalarField<double> proximityField,
      IDenseVectorField<Real3> displacementField,
      IRegularGridLayout gridLayout)

      : this(Native.Instantiate(
        subdomainId,
        subdomainShape.NativeHandle,
        subdomainField.NativeHandle,
        proximityField.NativeHandle,
        displacementField.NativeHandle,
        gridLayout.NativeHandle))
    {
    }

    /// <summary>
    /// Unlike the other wrappers here, this class derives directly from SharedObject, so it has no
    /// features or persistence hooks. The base class receives the upcast handle, and NativeHandle
    /// keeps the original handle.
    /// </summary>
    public ShapeSampler(IntPtr nativeHandle)
      : base(Native.Upcast(nativeHandle))
    {
      NativeHandle = nativeHandle;
    }
  }
}
