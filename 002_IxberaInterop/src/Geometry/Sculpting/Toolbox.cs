using System;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Main.Data;
using Ixbera.Main.Sculpting;

namespace Ixbera.Interop.Geometry.Sculpting
{
    /// <summary>
    /// A toolbox provides access to the native class Ixbera.Geometry.Sculpting.Toolbox.
    /// </summary>
    /// <seealso cref="Common.SharedObject" />
    /// <seealso cref="ISculptingToolbox" />
    public class Toolbox : Common.SharedObject, ISculptingToolbox
	{
		/// <summary>The native pointer to the native instance.</summary>
		public IntPtr NativeHandle { get; }

		/// <summary>
		/// Inflates the specified world position.
		/// </summary>
		/// <param name="worldPosition">Position of the world.</param>
		/// <param name="worldNormal">The world normal.</param>
		/// <param name="brushRadius">The brush radius.</param>
		/// <param name="brushStrength">The brush strength.</param>
		/// <param name="brushId">The brush identifier.</param>
		public void Inflate(Real3 worldPosition, Real3 worldNormal, double brushRadius, double brushStrength, UniqueId brushId)
		{
			// Inflate, Deflate and Smoothen share one signature; brushId is forwarded unchanged so
			// the native side can relate strokes made with the same brush.
			Native.Inflate(NativeHandle, worldPosition, worldNormal, brushRadius, brushStrength, brushId);
		}
		/// <summary>
		/// Deflates the specified world position.
		/// </summary>
		/// <param name="worldPosition">Position of the world.</param>
		/// <param name="worldNormal">The world normal.</param>
		/// <param name="brushRadius">The brush radius.</param>
		/// <param name="brushStrength">The brush strength.</param>
		/// <param name="brushId">The brush identifier.</param>
		public void Deflate(Real3 worldPosition, Real3 worldNormal, double brushRadius, double brushStrength, UniqueId brushId)
		{
			Native.Deflate(NativeHandle, worldPosition, worldNormal, brushRadius, brushStrength, brushId);
		}
		/// <summary>
		/// Smoothens the specified world position.
		/// </summary>
		/// <param name="worldPosition">Position of the world.</param>
		/// <param name="worldNormal">The world normal.</param>
		/// <param name="brushRadius">The brush radius.</param>
		/// <param name="brushStrength">The brush strength.</param>
		/// <param name="brushId">The brush identifier.</param>
		public void Smoothen(Real3 worldPosition, Real3 worldNormal, double brushRadius, double brushStrength, UniqueId brushId)
		{
			Native.Smoothen(NativeHandle, worldPosition, worldNormal, brushRadius, brushStrength, brushId);
		}
		/// <summary>
		/// Flattens the specified plane position.
		/// </summary>
		/// <param name="planePosition">The plane position.</param>
		/// <param name="planeNormal">The plane normal.</param>
		/// <param name="worldPosition">Position of the world.</param>
		/// <param name="worldNormal">The world normal.</param>
		/// <param name="brushRadius">The brush radius.</param>
		/// <param name="brushStrength">The brush strength.</param>
		/// <param name="brushId">The brush identifier.</param>
		public void Flatten(Real3 planePosition, Real3 planeNormal, Real3 worldPosition, Real3 worldNormal, double brushRadius, double brushStrength, UniqueId brushId)
		{
			// The plane is passed ahead of the brush position; swapping the two Real3 pairs
			// compiles but gives wrong geometry.
			Native.Flatten(NativeHandle, planePosition, planeNormal, worldPosition, worldNormal, brushRadius, brushStrength, brushId);
		}
		/// <summary>Sets the specified original geometry.</summary>
		/// <param name="originalGeometry">Original geometry.</param>
		/// <param name="originalProximity">Original proximity.</param>
		/// <param name="modifiedGeometry">Modified geometry.</param>
		/// <param name="modifiedProximity">Modified proximity.</param>
		public void SetFields(ISparseDataField<UniqueId> originalGeometry, ISparseScalarField<double> originalProximity, ISparseDataField<UniqueId> modifiedGeometry, ISparseScalarField<double> modifiedProximity)
		{
			// This replaces the sparse field pair set at construction with separate original and
			// modified fields.
			Native.SetFields(NativeHandle, originalGeometry.NativeHandle, originalProximity.NativeHandle, modifiedGeometry.NativeHandle, modifiedProximity.NativeHandle);
		}

		/// <summary>
		/// Native.
		/// </summary>
		private new static class Native
		{
			/// <summary>Constant. Indicates the type of this class on the interop side.</summary>
			private const string TypePrefix = "Ixbera_Geometry_Sculpting_Toolbox_";

			/// <summary>
			/// Real3 and UniqueId are passed by value, so their managed layout must match the
			/// native structures exactly.
			/// </summary>
			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Inflate")]
			public static extern void Inflate(IntPtr handleSelf, Real3 worldPosition, Real3 worldNormal, double brushRadius, double brushStrength, UniqueId brushId);

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Deflate")]
			public static extern void Deflate(IntPtr handleSelf, Real3 worldPosition, Real3 worldNormal, double brushRadius, double brushStrength, UniqueId brushId);

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Smoothen")]
			public static extern void Smoothen(IntPtr handleSelf, Real3 worldPosition, Real3 worldNormal, double brushRadius, double brushStrength, UniqueId brushId);

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Flatten")]
			public static extern void Flatten(IntPtr handleSelf, Real3 planePosition, Real3 planeNormal, Real3 worldPosition, Real3 worldNormal, double brushRadius, double brushStrength, UniqueId brushId);

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "SetFields")]
			public static extern void SetFields(IntPtr handleSelf, IntPtr handleOriginalGeometry, IntPtr handleOriginalProximity, IntPtr handleModifiedGeometry, IntPtr handleModifiedProximity);

			/// <summary>
			/// The dense fields are the full geometry and proximity, and the sparse fields take
			/// incremental changes; all four handles are read here, so none may be null.
			/// </summary>
			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate")]
			public static extern IntPtr Instantiate(IntPtr handleFieldGeometry, IntPtr handleFieldProximity, IntPtr handleIncrementalGeometry, IntPtr handleIncrementalProximity);

			/// <summary>Returns a type that can be up casted.</summary>
			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
			public static extern IntPtr Upcast(IntPtr handleSelf);
		}

		/// <summary>
		/// Initializes a new instance of <see cref="Toolbox"/>.
		/// </summary>
		public Toolbox(IDenseDataField<UniqueId> fieldGeometry, IDenseScalarField<double> fieldProximity, ISparseDataField<UniqueId> incrementalGeometry, ISparseScalarField<double> incrementalProximity)
			: this(Native.Instantiate(fieldGeometry.NativeHandle, fieldProximity.NativeHandle, incrementalGeometry.NativeHandle, incrementalProximity.NativeHandle))
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="Toolbox"/> bound to the specified handle.
		/// </summary>
		/// <param name="nativeHandle">The handle to bind to.</param>
		public Toolbox(IntPtr nativeHandle)
			: base(Native.Upcast(nativeHandle))
		{
			// NativeHandle keeps the raw handle for calls into Toolbox, while the base class holds
			// the upcast handle.
			NativeHandle = nativeHandle;
		}
	}
}
