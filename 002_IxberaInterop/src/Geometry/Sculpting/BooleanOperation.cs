using System;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Main.Data;
using Ixbera.Main.Sculpting;

namespace Ixbera.Interop.Geometry.Sculpting
{
    /// <summary>
    /// A boolean operation provides access to the native class Ixbera.Geometry.Sculpting.BooleanOperation.
    /// </summary>
    /// <seealso cref="Common.SharedObject" />
    /// <seealso cref="IBooleanOperation" />
    public class BooleanOperation : Common.SharedObject, IBooleanOperation
	{
		/// <summary>The native pointer to the native instance.</summary>
		public IntPtr NativeHandle { get; }

		/// <summary>
		/// Computes the union of the input fields.
		/// </summary>
		public void FindUnion()
		{
			// The result is written into the output fields given at construction rather than
			// returned.
			Native.FindUnion(NativeHandle);
		}
		/// <summary>
		/// Computes the difference of the input fields.
		/// </summary>
		public void FindDifference()
		{
			Native.FindDifference(NativeHandle);
		}
		/// <summary>
		/// Computes the intersection of the input fields.
		/// </summary>
		public void FindIntersection()
		{
			Native.FindIntersection(NativeHandle);
		}

		/// <summary>
		/// Native.
		/// </summary>
		private new static class Native
		{
			/// <summary>Constant. Indicates the type of this class on the interop side.</summary>
			private const string TypePrefix = "Ixbera_Geometry_Sculpting_BooleanOperation_";

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "FindUnion")]
			public static extern void FindUnion(IntPtr handleSelf);

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "FindDifference")]
			public static extern void FindDifference(IntPtr handleSelf);

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "FindIntersection")]
			public static extern void FindIntersection(IntPtr handleSelf);

			/// <summary>
			/// Every field handle is read at construction time, so all six fields must be non-null
			/// and must outlive the native operation.
			/// </summary>
			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate")]
			public static extern IntPtr Instantiate(IntPtr handleFirstIncidenceField, IntPtr handleFirstProximityField, IntPtr handleSecondIncidenceField, IntPtr handleSecondProximityField, IntPtr handleOutputIncidenceField, IntPtr handleOutputProximityField);

			/// <summary>Returns a type that can be up casted.</summary>
			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
			public static extern IntPtr Upcast(IntPtr handleSelf);
		}

		/// <summary>
		/// Initializes a new instance of <see cref="BooleanOperation"/>.
		/// </summary>
		public BooleanOperation(IDenseDataField<UniqueId> firstIncidenceField, IDenseScalarField<double> firstProximityField, IDenseDataField<UniqueId> secondIncidenceField, IDenseScalarField<double> secondProximityField, IDenseDataField<UniqueId> outputIncidenceField, IDenseScalarField<double> outputProximityField)
			: this(Native.Instantiate(firstIncidenceField.NativeHandle, firstProximityField.NativeHandle, secondIncidenceField.NativeHandle, secondProximityField.NativeHandle, outputIncidenceField.NativeHandle, outputProximityField.NativeHandle))
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="BooleanOperation"/> bound to the specified handle.
		/// </summary>
		/// <param name="nativeHandle">The handle to bind to.</param>
		public BooleanOperation(IntPtr nativeHandle)
			: base(Native.Upcast(nativeHandle))
		{
			NativeHandle = nativeHandle;
		}
	}
}
