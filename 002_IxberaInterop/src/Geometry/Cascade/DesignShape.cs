/*
 * Wraps a native geometry shape as an entity and forwards transforms, copies and byte
 * serialization to exported functions of Ixbera.Geometry.dll through the handle it holds. The
 * constructor looks up each property and the clear command by name once, and the accessors
 * afterwards only use those cached features. Persistence runs through the attributed static hooks:
 * serialization writes the native byte image as a blob and then four properties, and
 * deserialization reads them back in that same order.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Data.Persistence;
using Ixbera.Main.Cascade;

using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Command = Ixbera.Interop.Common.Binding.Command;

namespace Ixbera.Interop.Geometry.Cascade
{
	public class DesignShape : Entity, IDesignShape
	{
		/// <summary>
		/// Hides the base handle: this keeps the shape's own handle, while the base class received
		/// the upcast one, so every Native call here passes this property.
		/// </summary>
		public new nint NativeHandle { get; }
		/// <summary>
		/// Queried from native code on every access; Serialize uses it as the byte count, so the
		/// target buffer needs at least this many bytes.
		/// </summary>
		public ulong DataSize { get => Native.GetDataSize(this.NativeHandle); }
		public bool Empty { get => this.EmptyProperty.Boolean; set => this.EmptyProperty.Boolean = value; }
		public double SolidVolume { get => SolidVolumeProperty.Value; }
		public double SurfaceArea { get => SurfaceAreaProperty.Value; }
		public double Modulus { get => ModulusProperty.Value; }
		public AlignedBox Bounds { get => BoundsProperty.Value; }

		public IPropertyLogical EmptyProperty { get; }
		public IPropertyReal SolidVolumeProperty { get; }
		public IPropertyReal SurfaceAreaProperty { get; }
		public IPropertyReal ModulusProperty { get; }
		public IPropertyAlignedBox BoundsProperty { get; }
		public ICommand ClearCommand { get; }


		/// <summary>
		/// Native code writes length bytes of the shape into the caller-owned array, which the
		/// caller must size, as the serialization hook does with DataSize.
		/// </summary>
		public void Serialize(byte[] bytes, ulong length)
		{
			Native.Serialize(this.NativeHandle, bytes, length);
		}

		public void Deserialize(byte[] bytes, ulong length)
		{
			Native.Deserialize(this.NativeHandle, bytes, length);
		}

		/// <summary>
		/// A null source throws NullReferenceException while its handle is read, before any native
		/// call.
		/// </summary>
		public void CopyFrom(IDesignShape source)
		{
			Native.CopyFrom(this.NativeHandle, source.NativeHandle);
		}

		public void CopyTo(IDesignShape target)
		{
			Native.CopyTo(this.NativeHandle, target.NativeHandle);
		}

		/// <summary>
		/// Runs the command found by name at construction instead of calling a native function
		/// directly.
		/// </summary>
		public void Clear()
		{
			this.ClearCommand.Execute();
		}

		public void ApplyPosition(Real3 position)
		{
			Native.ApplyPosition(this.NativeHandle, position);
		}

		public void ApplyRotation(Quaternion rotation)
		{
			Native.ApplyRotation(this.NativeHandle, rotation);
		}

		public void ApplyScale(Real3 scale)
		{
			Native.ApplyScale(this.NativeHandle, scale);
		}

		/// <summary>
		/// The overloads map to separately exported functions suffixed _A and _B, because exported
		/// C symbols cannot share one name.
		/// </summary>
		public void ApplyTransform(Real4x4 matrix)
		{
			Native.ApplyTransform_A(this.NativeHandle, matrix);
		}

		public void ApplyTransform(Real3 scale, Quaternion rotation, Real3 translation)
		{
			Native.ApplyTransform_B(this.NativeHandle, scale, rotation, translation);
		}


		/// <summary>
		/// Handle-based factory that the static constructor registers; it wraps an existing native
		/// handle and creates no new shape.
		/// </summary>
		private static SharedObject Create(nint nativeHandle) { return new DesignShape(nativeHandle); }


		/// <summary>
		/// Builds an entity only when the requested type is exactly DesignShape; every other type,
		/// derived ones included, yields null.
		/// </summary>
		[EntityConstruction]
		public static void Create(IEntityConstructionContext context, out IEntity entity)
		{
			entity = context.EntityType == typeof(DesignShape) ? new DesignShape(context.EntityId) : null;
		}

		/// <summary>
		/// Must mirror Serialize: the blob is read into context.Buffer first, and the returned
		/// length tells native code how many bytes to consume; then volume, area, modulus and
		/// bounds follow in write order.
		/// </summary>
		[EntityDeserialization]
		public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
			if(entity is DesignShape design)
			{
				ulong length = context.ExperimentalDeserializeBLOB(context.Buffer);
				design.Deserialize(context.Buffer, length);
				context.Deserialize(design.SolidVolumeProperty);
				context.Deserialize(design.SurfaceAreaProperty);
				context.Deserialize(design.ModulusProperty);
				context.Deserialize(design.BoundsProperty);
			}
		}

		/// <summary>
		/// Writes DataSize bytes of native shape data as a blob, then the four properties; the
		/// Empty value is not written here.
		/// </summary>
		[EntitySerialization]
		public static void Serialize(IEntitySerializationContext context, IEntity entity)
		{
			if(entity is DesignShape design)
			{
				design.Serialize(context.Buffer, design.DataSize);
				context.ExperimentalSerializeBLOB(context.Buffer, (int)design.DataSize);
				context.Serialize(design.SolidVolumeProperty);
				context.Serialize(design.SurfaceAreaProperty);
				context.Serialize(design.ModulusProperty);
				context.Serialize(design.BoundsProperty);
			}
		}

		public DesignShape() : this(Native.Instantiate_A()) { }
		public DesignShape(UniqueId id) : this(Native.Instantiate_B(id)) { }

		/// <summary>
		/// The base receives the upcast handle while this class keeps the original, and each
		/// feature is found by the nameof of its wrapping member.
		/// </summary>
		public DesignShape(nint nativeHandle) : base(Native.Upcast(nativeHandle))
		{
			this.NativeHandle = nativeHandle;
			this.EmptyProperty = this.FindFeature<PropertyLogical>(nameof(this.Empty));
			this.SolidVolumeProperty = this.FindFeature<PropertyReal>(nameof(this.SolidVolume));
			this.SurfaceAreaProperty = this.FindFeature<PropertyReal>(nameof(this.SurfaceArea));
			this.ModulusProperty = this.FindFeature<PropertyReal>(nameof(this.Modulus));
			this.BoundsProperty = this.FindFeature<PropertyAlignedBox>(nameof(this.Bounds));
			this.ClearCommand = this.FindFeature<Command>(nameof(this.Clear));
		}

		static DesignShape() { SharedTypeRegistry.RegisterFactory(nameof(DesignShape), Create); }

		/// <summary>
		/// Each entry point is TypePrefix plus the C# member name, so a method name must match the
		/// suffix of its exported native symbol.
		/// </summary>
		private static class Native
		{
			public const string TypePrefix = "Ixbera_Geometry_Cascade_DesignShape_";

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + nameof(GetDataSize))]
			public static extern ulong GetDataSize(nint handleSelf);

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + nameof(Serialize))]
			public static extern void Serialize(nint handleSelf, [Out] byte[] bytes, ulong length);

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + nameof(Deserialize))]
			public static extern void Deserialize(nint handleSelf, [Out] byte[] bytes, ulong length);

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + nameof(CopyFrom))]
			public static extern void CopyFrom(nint handleSelf, nint handleSource);

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + nameof(CopyTo))]
			public static extern void CopyTo(nint handleSelf, nint handleTarget);

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + nameof(ApplyPosition))]
			public static extern void ApplyPosition(nint handleSelf, Real3 position);

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + nameof(ApplyRotation))]
			public static extern void ApplyRotation(nint handleSelf, Quaternion rotation);

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + nameof(ApplyScale))]
			public static extern void ApplyScale(nint handleSelf, Real3 scale);

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + nameof(ApplyTransform_A))]
			public static extern void ApplyTransform_A(nint handleSelf, Real4x4 matrix);

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + nameof(ApplyTransform_B))]
			public static extern void ApplyTransform_B(nint handleSelf, Real3 scale, Quaternion rotation, Real3 translation);

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + nameof(Instantiate_A))]
			public static extern nint Instantiate_A();

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + nameof(Instantiate_B))]
			public static extern nint Instantiate_B(UniqueId id);

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + nameof(Upcast))]
			public static extern nint Upcast(nint handleSelf);
		}
	}
}
