using System;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Ixbera.Main.Cascade;
using Ixbera.Main.Design;
using Ixbera.Main.Modeling;
using Command = Ixbera.Interop.Common.Binding.Command;

namespace Ixbera.Interop.Geometry.Modeling
{
	/// <summary>
	/// A primitive provides access to the native class Ixbera.Geometry.Modeling.PrimitiveBuilder.
	/// </summary>
	/// <seealso cref="Common.SharedObject" />
	/// <seealso cref="NativeHandle" />
	/// <seealso cref="Shape" />
	/// <seealso cref="Message" />
	/// <seealso cref="FilletRadius" />
	/// <seealso cref="UpdateShape" />
	public abstract class PrimitiveBuilder : Entity, Main.Modeling.PrimitiveBuilder
	{
		/// <summary>The native pointer to the native instance.</summary>
		public IntPtr NativeHandle { get; }

		/// <summary>The additive volume computed by the native class, including fillets.</summary>
		public IDesignShape Shape
		{
			// Returns null when the property holds no value or an entity that is not a design
			// shape.
			get => ShapeProperty.Value as IDesignShape;
			set => ShapeProperty.Value = (IEntity)value;
		}

		/// <summary>The message created during computation.</summary>
		public IMessage Message => MessageProperty.Value as IMessage;

		/// <summary>The fillet radius.</summary>
		public double FilletRadius
		{
			// This throws if the native type exposes no FilletRadius feature, since
			// FilletRadiusProperty is then null.
			get => FilletRadiusProperty.Value;
			set => FilletRadiusProperty.Value = value;
		}

		/// <summary>The additive volume computed by the native class, including fillets.</summary>
		public IPropertyEntity ShapeProperty { get; }

		/// <summary>The message created during computation.</summary>
		public IPropertyEntity MessageProperty { get; }

		/// <summary>The fillet radius.</summary>
		public IPropertyReal FilletRadiusProperty { get; }

		/// <summary>Executes the command that updates the shape.</summary>
		public void UpdateShape()
		{
			// The command may not be found when the native type exposes no UpdateShape feature, so
			// the call is skipped rather than failing.
			UpdateShapeCommand?.Execute();
		}
		/// <summary>The command that updates the shape.</summary>
		public ICommand UpdateShapeCommand { get; }

		/// <summary>
		/// Native.
		/// </summary>
		private new static class Native
		{
			/// <summary>Constant. Indicates the type of this class on the interop side.</summary>
			public const string TypePrefix = "Ixbera_Geometry_Modeling_PrimitiveBuilder_";

			/// <summary>Returns a type that can be up casted.</summary>
			/// <param name="handleSelf">The handle to Ixbera.Geometry.Modeling.PrimitiveBuilder.</param>
			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
			public static extern IntPtr Upcast(IntPtr handleSelf);
		}

		/// <summary>
		/// Initializes a new instance of <see cref="PrimitiveBuilder"/> bound to the specified handle, member function 'Upcast'.
		/// </summary>
		/// <param name="nativeHandle">The handle to bind to.</param>
		public PrimitiveBuilder(IntPtr nativeHandle)
			: base(Native.Upcast(nativeHandle))
		{
			// The base class is constructed on the upcast handle, while NativeHandle keeps the
			// handle that was passed in.
			NativeHandle = nativeHandle;
			ShapeProperty = this.FindFeature<PropertyEntity>(nameof(Shape));
			MessageProperty = this.FindFeature<PropertyEntity>(nameof(Message));
			// The feature name comes from nameof, so renaming FilletRadius must be matched by the
			// native feature name.
			FilletRadiusProperty = this.FindFeature<PropertyReal>(nameof(FilletRadius));
			UpdateShapeCommand = this.FindFeature<Command>(nameof(UpdateShape));
		}
	}
}
