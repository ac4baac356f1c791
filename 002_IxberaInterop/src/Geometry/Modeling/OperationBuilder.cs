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
	/// A operation provides access to the native class Ixbera.Geometry.Modeling.OperationBuilder.
	/// </summary>
	/// <seealso cref="Common.SharedObject" />
	/// <seealso cref="NativeHandle" />
	/// <seealso cref="Shape" />
	/// <seealso cref="Message" />
	/// <seealso cref="UpdateShape" />
	public abstract class OperationBuilder : Entity, Main.Modeling.OperationBuilder
	{
		/// <summary>The native pointer to the native instance.</summary>
		public IntPtr NativeHandle { get; }

		/// <summary>The shape computed by the native class.</summary>
		public IDesignShape Shape
		{
			// Returns null when the property holds no value or an entity that is not a design
			// shape.
			get => ShapeProperty.Value as IDesignShape;
			// Assigning a value that is not an IEntity throws InvalidCastException; null passes
			// through.
			set => ShapeProperty.Value = (IEntity)value;
		}

		/// <summary>The message created during computation.</summary>
		public IMessage Message => MessageProperty.Value as IMessage;

		/// <summary>The shape computed by the native class.</summary>
		public IPropertyEntity ShapeProperty { get; }

		/// <summary>The message created during computation.</summary>
		public IPropertyEntity MessageProperty { get; }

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
			public const string TypePrefix = "Ixbera_Geometry_Modeling_OperationBuilder_";

			/// <summary>Returns a type that can be up casted.</summary>
			/// <param name="handleSelf">The handle to Ixbera.Geometry.Modeling.OperationBuilder.</param>
			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
			public static extern IntPtr Upcast(IntPtr handleSelf);
		}

		/// <summary>
		/// Initializes a new instance of <see cref="OperationBuilder"/> bound to the specified handle, member function 'Upcast'.
		/// </summary>
		/// <param name="nativeHandle">The handle to bind to.</param>
		public OperationBuilder(IntPtr nativeHandle)
			: base(Native.Upcast(nativeHandle))
		{
			// Features are looked up by member name, so renaming Shape, Message or UpdateShape
			// breaks the lookup without a compile error.
			NativeHandle = nativeHandle;
			ShapeProperty = this.FindFeature<PropertyEntity>(nameof(Shape));
			MessageProperty = this.FindFeature<PropertyEntity>(nameof(Message));
			UpdateShapeCommand = this.FindFeature<Command>(nameof(UpdateShape));
		}
	}
}
