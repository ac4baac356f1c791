/*
 * Binds a native straight builder to managed properties: two main profiles, left and right ingate
 * profiles, left and right draft lengths and positions, an ingate location and fillet values. Each
 * accessor reads or writes a property feature that the constructor finds by name once, so the
 * wrappers hold no state of their own beyond the handles. The class has no entity construction or
 * persistence hooks, and it uses only two native entry points: creation and upcasting.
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
	public sealed class StraightBuilder : PatternBuilder, IStraightBuilder
	{
		/// <summary>
		/// Hides the base handle; the base class received the upcast handle instead.
		/// </summary>
		public new nint NativeHandle { get; }
		/// <summary>
		/// The as cast makes a stored entity of another type read as null; the setter's IEntity
		/// cast throws for a non-entity value, while null is accepted.
		/// </summary>
		public IProfileData Profile0 { get => Profile0Property.Value as IProfileData; set => Profile0Property.Value = (IEntity)value; }
		public IProfileData Profile1 { get => Profile1Property.Value as IProfileData; set => Profile1Property.Value = (IEntity)value; }
		/// <summary>
		/// The ingate profile slots follow the same cast rules as the main profiles.
		/// </summary>
		public IProfileData IngateProfileLeft { get => IngateProfileLeftProperty.Value as IProfileData; set => IngateProfileLeftProperty.Value = (IEntity)value; }
		public IProfileData IngateProfileRight { get => IngateProfileRightProperty.Value as IProfileData; set => IngateProfileRightProperty.Value = (IEntity)value; }
		/// <summary>
		/// Each draft length is a Real2 pair held in its own property, one per side.
		/// </summary>
		public Real2 DraftLengthLeft { get => DraftLengthLeftProperty.Value; set => DraftLengthLeftProperty.Value = value; }
		public Real2 DraftLengthRight { get => DraftLengthRightProperty.Value; set => DraftLengthRightProperty.Value = value; }
		public Real3 PositionLeft { get => PositionLeftProperty.Value; set => PositionLeftProperty.Value = value; }
		public Real3 PositionRight { get => PositionRightProperty.Value; set => PositionRightProperty.Value = value; }
		/// <summary>
		/// Stored as a raw ulong, so a number outside the named IngateLocation members still
		/// round-trips unchanged.
		/// </summary>
		public IngateLocation IngateLocation { get => (IngateLocation)IngateLocationProperty.Value; set => IngateLocationProperty.Value = (ulong)value; }
		public double FilletIncrement { get => FilletIncrementProperty.Value; set => FilletIncrementProperty.Value = value; }
		public double SharedFilletRadius { get => SharedFilletRadiusProperty.Value; set => SharedFilletRadiusProperty.Value = value; }

		public IPropertyEntity Profile0Property { get; }
		public IPropertyEntity Profile1Property { get; }
		public IPropertyEntity IngateProfileLeftProperty { get; }
		public IPropertyEntity IngateProfileRightProperty { get; }
		public IPropertyReal2 DraftLengthLeftProperty { get; }
		public IPropertyReal2 DraftLengthRightProperty { get; }
		public IPropertyReal3 PositionLeftProperty { get; }
		public IPropertyReal3 PositionRightProperty { get; }
		public IPropertyEnumeration IngateLocationProperty { get; }
		public IPropertyReal FilletIncrementProperty { get; }
		public IPropertyReal SharedFilletRadiusProperty { get; }

		private static SharedObject Create(nint nativeHandle) { return new StraightBuilder(nativeHandle); }

		/// <summary>
		/// Creates a new native builder; no id-based constructor exists for this type.
		/// </summary>
		public StraightBuilder() : this(Native.Instantiate()) { }

		/// <summary>
		/// Passes the upcast handle to PatternBuilder, keeps the original, and resolves each of the
		/// eleven features by the nameof of its member.
		/// </summary>
		public StraightBuilder(nint nativeHandle) : base(Native.Upcast(nativeHandle))
		{
			this.NativeHandle = nativeHandle;
			this.Profile0Property = this.FindFeature<PropertyEntity>(nameof(this.Profile0));
			this.Profile1Property = this.FindFeature<PropertyEntity>(nameof(this.Profile1));
			this.IngateProfileLeftProperty = this.FindFeature<PropertyEntity>(nameof(this.IngateProfileLeft));
			this.IngateProfileRightProperty = this.FindFeature<PropertyEntity>(nameof(this.IngateProfileRight));
			this.DraftLengthLeftProperty = this.FindFeature<PropertyReal2>(nameof(this.DraftLengthLeft));
			this.DraftLengthRightProperty = this.FindFeature<PropertyReal2>(nameof(this.DraftLengthRight));
			this.PositionLeftProperty = this.FindFeature<PropertyReal3>(nameof(this.PositionLeft));
			this.PositionRightProperty = this.FindFeature<PropertyReal3>(nameof(this.PositionRight));
			this.IngateLocationProperty = this.FindFeature<PropertyEnumeration>(nameof(this.IngateLocation));
			this.FilletIncrementProperty = this.FindFeature<PropertyReal>(nameof(this.FilletIncrement));
			this.SharedFilletRadiusProperty = this.FindFeature<PropertyReal>(nameof(this.SharedFilletRadius));
		}

		/// <summary>
		/// Registers the handle factory under the type name before first use of the class.
		/// </summary>
		static StraightBuilder() { SharedTypeRegistry.RegisterFactory(nameof(StraightBuilder), Create); }

		/// <summary>
		/// Entry points resolve as TypePrefix plus the C# member name.
		/// </summary>
		private static class Native
		{
			public const string TypePrefix = "Ixbera_Geometry_Design_StraightBuilder_";

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + nameof(Instantiate))]
			public static extern nint Instantiate();

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + nameof(Upcast))]
			public static extern nint Upcast(nint handleSelf);
		}
	}
}
