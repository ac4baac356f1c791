/*
 * Binds a native slope builder to managed properties: five profile slots, an integer ProfilesSize,
 * a position, fillet values, a gravity direction and a shape choice. Every accessor reads or
 * writes a property feature that the constructor looks up by name once. Beyond that, only a static
 * factory registration and two native entry points are involved. Unlike the Cascade entities, it
 * has no entity construction or persistence hooks.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Design;

using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;

namespace Ixbera.Interop.Geometry.Design
{
	public sealed class SlopeBuilder : PatternBuilder, ISlopeBuilder
	{
		/// <summary>
		/// Hides the base handle; the base received the upcast handle from the constructor.
		/// </summary>
		public new nint NativeHandle { get; }
		/// <summary>
		/// The as cast makes a stored entity of another type read as null instead of throwing; the
		/// setter's IEntity cast throws InvalidCastException for a non-entity value, while null is
		/// accepted.
		/// </summary>
		public IProfileData Profile0 { get => Profile0Property.Value as IProfileData; set => Profile0Property.Value = (IEntity)value; }
		public IProfileData Profile1 { get => Profile1Property.Value as IProfileData; set => Profile1Property.Value = (IEntity)value; }
		public IProfileData Profile2 { get => Profile2Property.Value as IProfileData; set => Profile2Property.Value = (IEntity)value; }
		public IProfileData Profile3 { get => Profile3Property.Value as IProfileData; set => Profile3Property.Value = (IEntity)value; }
		public IProfileData Profile4 { get => Profile4Property.Value as IProfileData; set => Profile4Property.Value = (IEntity)value; }
		public long ProfilesSize { get => ProfilesSizeProperty.Value; set => ProfilesSizeProperty.Value = value; }
		public Real3 Position { get => PositionProperty.Value; set => PositionProperty.Value = value; }
		public double FilletIncrement { get => FilletIncrementProperty.Value; set => FilletIncrementProperty.Value = value; }
		public double SharedRadius { get => SharedRadiusProperty.Value; set => SharedRadiusProperty.Value = value; }
		public Real3 GravityDirection { get => GravityDirectionProperty.Value; set => GravityDirectionProperty.Value = value; }
		/// <summary>
		/// The enumeration property stores a raw ulong, so any number written reads back as a
		/// SlopeShape even when no named member matches it.
		/// </summary>
		public SlopeShape Shape { get => (SlopeShape)ShapeProperty.Value; set => ShapeProperty.Value = (ulong)value; }

		public IPropertyEntity Profile0Property { get; }
		public IPropertyEntity Profile1Property { get; }
		public IPropertyEntity Profile2Property { get; }
		public IPropertyEntity Profile3Property { get; }
		public IPropertyEntity Profile4Property { get; }
		public IPropertyInteger ProfilesSizeProperty { get; }
		public IPropertyReal3 PositionProperty { get; }
		public IPropertyReal FilletIncrementProperty { get; }
		public IPropertyReal SharedRadiusProperty { get; }
		public IPropertyReal3 GravityDirectionProperty { get; }
		public IPropertyEnumeration ShapeProperty { get; }

		private static SharedObject Create(nint nativeHandle) { return new SlopeBuilder(nativeHandle); }

		/// <summary>
		/// Creates a new native builder; unlike the entity wrappers, there is no id-based
		/// constructor.
		/// </summary>
		public SlopeBuilder() : this(Native.Instantiate()) { }

		/// <summary>
		/// Wraps an existing handle, passing its upcast form to PatternBuilder and resolving all
		/// eleven features by member name.
		/// </summary>
		public SlopeBuilder(nint nativeHandle) : base(Native.Upcast(nativeHandle))
		{
			this.NativeHandle = nativeHandle;
			this.Profile0Property = this.FindFeature<PropertyEntity>(nameof(this.Profile0));
			this.Profile1Property = this.FindFeature<PropertyEntity>(nameof(this.Profile1));
			this.Profile2Property = this.FindFeature<PropertyEntity>(nameof(this.Profile2));
			this.Profile3Property = this.FindFeature<PropertyEntity>(nameof(this.Profile3));
			this.Profile4Property = this.FindFeature<PropertyEntity>(nameof(this.Profile4));
			this.ProfilesSizeProperty = this.FindFeature<PropertyInteger>(nameof(this.ProfilesSize));
			this.PositionProperty = this.FindFeature<PropertyReal3>(nameof(this.Position));
			this.FilletIncrementProperty = this.FindFeature<PropertyReal>(nameof(this.FilletIncrement));
			this.SharedRadiusProperty = this.FindFeature<PropertyReal>(nameof(this.SharedRadius));
			this.GravityDirectionProperty = this.FindFeature<PropertyReal3>(nameof(this.GravityDirection));
			this.ShapeProperty = this.FindFeature<PropertyEnumeration>(nameof(this.Shape));
		}

		/// <summary>
		/// Registers the handle factory under the type name before the class is first used.
		/// </summary>
		static SlopeBuilder() { SharedTypeRegistry.RegisterFactory(nameof(SlopeBuilder), Create); }

		/// <summary>
		/// Entry points resolve as TypePrefix plus the member name.
		/// </summary>
		private static class Native
		{
			public const string TypePrefix = "Ixbera_Geometry_Design_SlopeBuilder_";

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + nameof(Instantiate))]
			public static extern nint Instantiate();

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + nameof(Upcast))]
			public static extern nint Upcast(nint handleSelf);
		}
	}
}
