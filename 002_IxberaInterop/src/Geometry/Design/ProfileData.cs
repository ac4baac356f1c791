using Ixbera.Base.Binding;

namespace Ixbera.Interop.Geometry.Design
{
    using System;
    using System.Runtime.InteropServices;
    using Ixbera.Base;
    using Ixbera.Base.Data.Persistence;
    using Ixbera.Base.Math;
    using Ixbera.Interop.Common;
    using Ixbera.Interop.Common.Binding;
    using Ixbera.Main.Design;

    /// <summary>
    /// Interoperability implementation of the <see cref="IProfileData"/> interface.
    /// </summary>
    public sealed class ProfileData : Entity, IProfileData
    {
        #region [====== Intrinsics ======]
        /// <summary>
        /// Gets the native object handle.
        /// </summary>
        public IntPtr NativeHandle { get; }
        #endregion

        #region [====== Properties ======]
        /// <summary>
        /// Gets or sets the position of the profile.
        /// </summary>
        public Real3 Position
        {
            get => PositionProperty.Value;
            set => PositionProperty.Value = value;
        }
        /// <summary>
        /// Gets or sets the tangent direction of the profile.
        /// </summary>
        public Real3 Tangent
        {
            get => TangentProperty.Value;
            set => TangentProperty.Value = value;
        }
        /// <summary>
        /// Gets or sets the normal direction of the profile.
        /// </summary>
        public Real3 Normal
        {
            get => NormalProperty.Value;
            set => NormalProperty.Value = value;
        }
        /// <summary>
        /// Gets or sets a value indicating whether the profile shall dynamically modify the normal direction to adhere to the drafting angles.
        /// </summary>
        public bool FindNormal
        {
            // The boolean is kept in a logical property, so bindings that watch FindNormalProperty
            // see this change.
            get => FindNormalProperty.Boolean;
            set => FindNormalProperty.Boolean = value;
        }
        /// <summary>
        /// Gets or sets a value indicating whether to use the global fillet increment setting of the simulation configuration, or the local one of 'FilletIncrement'.
        /// </summary>
        public bool UseGlobalFilletIncrement
        {
            // When this is true, the FilletIncrement value is described as being replaced by the
            // global setting. It is still copied and saved.
            get => UseGlobalFilletIncrementProperty.Boolean;
            set => UseGlobalFilletIncrementProperty.Boolean = value;
        }
        /// <summary>
        /// Gets or sets the basis used to calculate the profile dimensions.
        /// </summary>
        public ProfileCalculationBasis CalculationBasis
        {
            // The enumeration property stores an unsigned 64-bit value. Going through long keeps
            // the bit pattern, so negative enum members round-trip: -1 is stored as
            // 0xFFFFFFFFFFFFFFFF and reads back as -1.
            get => (ProfileCalculationBasis)(long)CalculationBasisProperty.Value;
            set => CalculationBasisProperty.Value = (ulong)(long)value;
        }
        /// <summary>
        /// Gets or sets the shape of the profile.
        /// </summary>
        public ProfileShape Shape
        {
            // The same long cast as CalculationBasis applies here, so any ProfileShape member,
            // including a negative one, round-trips through the ulong storage.
            get => (ProfileShape)(long)ShapeProperty.Value;
            set => ShapeProperty.Value = (ulong)(long)value;
        }
        /// <summary>
        /// Gets or sets the total area of the runner profile.
        /// </summary>
        public double TotalArea
        {
            get => TotalAreaProperty.Value;
            set => TotalAreaProperty.Value = value;
        }
        /// <summary>
        /// Gets or sets the total height of the runner profile.
        /// </summary>
        public double TotalHeight
        {
            get => TotalHeightProperty.Value;
            set => TotalHeightProperty.Value = value;
        }
        /// <summary>
        /// Gets or sets the ratio between the height of the upper section to the height of the complete profile.
        /// </summary>
        public double PartingRatio
        {
            get => PartingRatioProperty.Value;
            set => PartingRatioProperty.Value = value;
        }
        /// <summary>
        /// Gets or sets the drafting angles for the upper and the lower section.
        /// </summary>
        public Real2 DraftAngle
        {
            get => DraftAngleProperty.Value;
            set => DraftAngleProperty.Value = value;
        }
        /// <summary>
        /// Gets or sets the local diameter of the profile.
        /// </summary>
        public double Diameter
        {
            get => DiameterProperty.Value;
            set => DiameterProperty.Value = value;
        }
        /// <summary>
        /// Gets or sets the amount of finite cells to create the rounded sections of the model, per quarter circle.
        /// </summary>
        public double FilletIncrement
        {
            // This counts cells per quarter circle; for example, 4 gives 16 cells for a full
            // circle.
            get => FilletIncrementProperty.Value;
            set => FilletIncrementProperty.Value = value;
        }
        /// <summary>
        /// Gets or sets the proportions of the fillet radius between upper and lower section.
        /// </summary>
        public Real2 FilletRatio
        {
            get => FilletRatioProperty.Value;
            set => FilletRatioProperty.Value = value;
        }
        /// <summary>
        /// Gets the radii of the fillet segments between upper and lower section, and the extent to the side walls.
        /// </summary>
        public Real2 FilletRadius
        {
            get => FilletRadiusProperty.Value;
            // The setter is private because this value is an output of Recalculate. Callers who
            // set it from outside would be overwritten on the next recalculation.
            private set => FilletRadiusProperty.Value = value;
        }
        /// <summary>
        /// Gets the height of the circle center in the lower and upper section.
        /// </summary>
        public Real2 FilletCenterHeight
        {
            get => FilletCenterHeightProperty.Value;
            private set => FilletCenterHeightProperty.Value = value;
        }
        /// <summary>
        /// Gets the widths of the profile in the upper and lower section, between the outer walls.
        /// </summary>
        public Real2 Width
        {
            get => WidthProperty.Value;
            private set => WidthProperty.Value = value;
        }
        /// <summary>
        /// Gets the widths of the profile in the upper and lower section, between the inner walls.
        /// </summary>
        public Real2 FilletInnerWidth
        {
            get => FilletInnerWidthProperty.Value;
            private set => FilletInnerWidthProperty.Value = value;
        }
        /// <summary>
        /// Gets the widths of the profile in the upper and lower section, between the outer walls.
        /// </summary>
        public Real2 FilletOuterWidth
        {
            get => FilletOuterWidthProperty.Value;
            private set => FilletOuterWidthProperty.Value = value;
        }
        /// <summary>
        /// Gets the heights of the profile in the upper and lower section.
        /// </summary>
        public Real2 Height
        {
            get => HeightProperty.Value;
            private set => HeightProperty.Value = value;
        }
        /// <summary>
        /// Gets the heights at the top of the profile in the upper section, and the bottom in the lower section.
        /// </summary>
        public Real2 FilletUpperHeight
        {
            get => FilletUpperHeightProperty.Value;
            private set => FilletUpperHeightProperty.Value = value;
        }
        /// <summary>
        /// Gets the heights at the bottom of the profile in the upper section, and the top in the lower section.
        /// </summary>
        public Real2 FilletLowerHeight
        {
            get => FilletLowerHeightProperty.Value;
            private set => FilletLowerHeightProperty.Value = value;
        }
        /// <summary>
        /// Gets the circumference of the complete profile.
        /// </summary>
        public double Circumference
        {
            get => CircumferenceProperty.Value;
            private set => CircumferenceProperty.Value = value;
        }
        /// <summary>
        /// Gets or sets the offset factor to adjust the corridor of the streamline. A value of "1.0" corresponds with a corridor size of the inner profile widths.
        /// </summary>
        public double OffsetFactor
        {
            // This is saved with every file. Files loaded from older builds get 1.0 here.
            get => OffsetFactorProperty.Value;
            set => OffsetFactorProperty.Value = value;
        }
        #endregion

        #region [====== Features ======]
        /// <summary>
        /// Gets the 'Position' property.
        /// </summary>
        public IPropertyReal3 PositionProperty { get; }
        /// <summary>
        /// Gets the 'Tangent' property.
        /// </summary>
        public IPropertyReal3 TangentProperty { get; }
        /// <summary>
        /// Gets the 'Normal' property.
        /// </summary>
        public IPropertyReal3 NormalProperty { get; }
        /// <summary>
        /// Gets the 'FindNormal' property.
        /// </summary>
        public IPropertyLogical FindNormalProperty { get; }
        /// <summary>
        /// Gets the 'UseGlobalFilletIncrement' property.
        /// </summary>
        public IPropertyLogical UseGlobalFilletIncrementProperty { get; }
        /// <summary>
        /// Gets the 'CalculationBasis' property.
        /// </summary>
        public IPropertyEnumeration CalculationBasisProperty { get; }
        /// <summary>
        /// Gets the 'Shape' property.
        /// </summary>
        public IPropertyEnumeration ShapeProperty { get; }
        /// <summary>
        /// Gets the 'TotalArea' property.
        /// </summary>
        public IPropertyReal TotalAreaProperty { get; }
        /// <summary>
        /// Gets the 'TotalHeight' property.
        /// </summary>
        public IPropertyReal TotalHeightProperty { get; }
        /// <summary>
        /// Gets the 'PartingRatio' property.
        /// </summary>
        public IPropertyReal PartingRatioProperty { get; }
        /// <summary>
        /// Gets the 'DraftAngle' property.
        /// </summary>
        public IPropertyReal2 DraftAngleProperty { get; }
        /// <summary>
        /// Gets the 'Diameter' property.
        /// </summary>
        public IPropertyReal DiameterProperty { get; }
        /// <summary>
        /// Gets the 'FilletIncrement' property.
        /// </summary>
        public IPropertyReal FilletIncrementProperty { get; }
        /// <summary>
        /// Gets the 'FilletRatio' property.
        /// </summary>
        public IPropertyReal2 FilletRatioProperty { get; }
        /// <summary>
        /// Gets the command to recalculate the profile geometry.
        /// </summary>
        public ICommand RecalculateCommand { get; }
        /// <summary>
        /// Gets the 'FilletRadius' property.
        /// </summary>
        public IPropertyReal2 FilletRadiusProperty { get; }
        /// <summary>
        /// Gets the 'FilletCenterHeight' property.
        /// </summary>
        public IPropertyReal2 FilletCenterHeightProperty { get; }
        /// <summary>
        /// Gets the 'Width' property.
        /// </summary>
        public IPropertyReal2 WidthProperty { get; }
        /// <summary>
        /// Gets the 'FilletInnerWidth' property.
        /// </summary>
        public IPropertyReal2 FilletInnerWidthProperty { get; }
        /// <summary>
        /// Gets the 'FilletOuterWidth' property.
        /// </summary>
        public IPropertyReal2 FilletOuterWidthProperty { get; }
        /// <summary>
        /// Gets the 'Height' property.
        /// </summary>
        public IPropertyReal2 HeightProperty { get; }
        /// <summary>
        /// Gets the 'FilletUpperHeight' property.
        /// </summary>
        public IPropertyReal2 FilletUpperHeightProperty { get; }
        /// <summary>
        /// Gets the 'FilletLowerHeight' property.
        /// </summary>
        public IPropertyReal2 FilletLowerHeightProperty { get; }
        /// <summary>
        /// Gets the 'ActualArea' property.
        /// </summary>
        public IPropertyReal ActualAreaProperty { get; }
        /// <summary>
        /// Gets the 'Circumference' property.
        /// </summary>
        public IPropertyReal CircumferenceProperty { get; }
        /// <summary>
        /// Gets the 'OffsetFactor' property.
        /// </summary>
        public IPropertyReal OffsetFactorProperty { get; }
        #endregion

        #region [====== Methods ======]
        /// <summary>
        /// Natives received from the library
        /// </summary>
        private static class Native
        {
            /// <summary>
            /// Every entry point name is this prefix plus the function name. The prefix must match
            /// the exports of the native library exactly.
            /// </summary>
            public const string TypePrefix = "Ixbera_Geometry_Design_ProfileData_";
            /// <summary>
            /// Instantiate_A creates a native object without an identifier, and it backs the
            /// parameterless constructor.
            /// </summary>
            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate_A")]
            public static extern IntPtr Instantiate_A();
            /// <summary>
            /// Instantiate_B creates a native object tied to the given identifier. It is used when
            /// the entity system constructs an instance for a known id.
            /// </summary>
            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate_B")]
            public static extern IntPtr Instantiate_B(UniqueId id);
            /// <summary>
            /// Upcast turns this type's handle into the handle that the Entity base class works
            /// with.
            /// </summary>
            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }
        /// <summary>
        /// Copies the properties to another set of properties.
        /// </summary>
        /// <param name="target">The target to copy the properties to.</param>
        public void CopyPropertiesTo(IProfileData target)
        {
            // Only inputs are copied; the derived values are left alone because their setters are
            // private. The target's derived values stay as they were until the target recalculates.
            target.Position = Position;
            target.Tangent = Tangent;
            target.Normal = Normal;
            target.FindNormal = FindNormal;
            target.UseGlobalFilletIncrement = UseGlobalFilletIncrement;
            // Both enumerations go through the long-to-ulong conversion in their setters, so the
            // stored raw value stays the same across the copy.
            target.CalculationBasis = CalculationBasis;
            target.Shape = Shape;
            target.TotalArea = TotalArea;
            target.TotalHeight = TotalHeight;
            target.PartingRatio = PartingRatio;
            target.DraftAngle = DraftAngle;
            target.Diameter = Diameter;
            target.FilletIncrement = FilletIncrement;
            target.FilletRatio = FilletRatio;
            target.OffsetFactorProperty.Value = OffsetFactor;
        }
        /// <summary>
        /// Reevaluates the derived properties
        /// </summary>
        public void Recalculate()
        {
            // If the native object exposes no "Recalculate" feature, the command is null and this
            // call does nothing. The derived properties then keep their current values.
            RecalculateCommand?.Execute();
        }
        /// <summary>
        /// Creates a wrapper for an existing native object.
        /// </summary>
        /// <param name="nativeHandle">The native handle of the interoperable object.</param>
        private static SharedObject Create(IntPtr nativeHandle)
        {
            // This wraps the handle without creating a new native instance; it goes straight to
            // the IntPtr constructor.
            return new ProfileData(nativeHandle);
        }
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // A new wrapper is built only when the requested type is exactly ProfileData;
            // subclasses cannot exist because the class is sealed. For any other type the entity
            // is null, so another construction handler can take over.
            entity = (context.EntityType == typeof(ProfileData)) ? new ProfileData(context.EntityId) : null;
        }
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // Entities of another type are ignored, and nothing is read from the context for them.
            if (entity is ProfileData self)
            {
                // Properties are read strictly in the order Serialize writes them. Adding,
                // removing or reordering an entry on one side without the other shifts every later
                // value into the wrong property.
                context.Deserialize(self.PositionProperty);
                context.Deserialize(self.TangentProperty);
                context.Deserialize(self.NormalProperty);
                context.Deserialize(self.FindNormalProperty);
                context.Deserialize(self.UseGlobalFilletIncrementProperty);
                context.Deserialize(self.CalculationBasisProperty);
                context.Deserialize(self.ShapeProperty);
                context.Deserialize(self.TotalAreaProperty);
                context.Deserialize(self.TotalHeightProperty);
                context.Deserialize(self.PartingRatioProperty);
                context.Deserialize(self.DraftAngleProperty);
                context.Deserialize(self.DiameterProperty);
                context.Deserialize(self.FilletIncrementProperty);
                context.Deserialize(self.FilletRatioProperty);
                // Files whose manifest build number is below this threshold are read without an
                // offset factor, so the property gets the value 1.0 instead. Per the property's
                // own description, that gives a streamline corridor as wide as the inner profile
                // widths. Reading it from such a stream would take bytes that belong to whatever
                // follows.
                if (context.Manifest.Version.Build < 2287)
                {
                    self.OffsetFactorProperty.Value = 1.0;
                }
                else
                {
                    context.Deserialize(self.OffsetFactorProperty);
                }
                // The derived values (fillet radii, widths, heights, circumference) are not stored
                // in the stream. They are rebuilt here from the inputs just loaded, so this call
                // must stay after the last Deserialize.
                self.Recalculate();
            }
        }
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            // Entities of another type are ignored, and nothing is written for them.
            if (entity is ProfileData self)
            {
                // This order must match Deserialize exactly. OffsetFactor is written last, so
                // older streams that end before it can still be read through the build check
                // there.
                context.Serialize(self.PositionProperty);
                context.Serialize(self.TangentProperty);
                context.Serialize(self.NormalProperty);
                context.Serialize(self.FindNormalProperty);
                context.Serialize(self.UseGlobalFilletIncrementProperty);
                context.Serialize(self.CalculationBasisProperty);
                context.Serialize(self.ShapeProperty);
                context.Serialize(self.TotalAreaProperty);
                context.Serialize(self.TotalHeightProperty);
                context.Serialize(self.PartingRatioProperty);
                context.Serialize(self.DraftAngleProperty);
                context.Serialize(self.DiameterProperty);
                context.Serialize(self.FilletIncrementProperty);
                context.Serialize(self.FilletRatioProperty);
                // This is always written, whatever the build the file was loaded from. A file
                // saved again therefore always carries the offset factor.
                context.Serialize(self.OffsetFactorProperty);
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileData"/> class.
        /// </summary>
        public ProfileData() : this(Native.Instantiate_A()) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileData"/> class.
        /// </summary>
        /// <param name="id">The identifier of this adapter.</param>
        public ProfileData(UniqueId id) : this(Native.Instantiate_B(id)) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileData"/> class.
        /// </summary>
        /// <param name="nativeHandle">The native handle of the interoperable object.</param>
        public ProfileData(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            // The base class receives the upcast handle, while this property keeps the original,
            // un-cast handle for ProfileData-specific calls. The two are not interchangeable.
            NativeHandle = nativeHandle;
            // Each feature is looked up by its native name. These strings must match the names the
            // native object registers, or the property cannot be found.
            PositionProperty = FindFeature<PropertyReal3>("Position");
            TangentProperty = FindFeature<PropertyReal3>("Tangent");
            NormalProperty = FindFeature<PropertyReal3>("Normal");
            FindNormalProperty = FindFeature<PropertyLogical>("FindNormal");
            UseGlobalFilletIncrementProperty = FindFeature<PropertyLogical>("UseGlobalFilletIncrement");
            CalculationBasisProperty = FindFeature<PropertyEnumeration>("CalculationBasis");
            ShapeProperty = FindFeature<PropertyEnumeration>("Shape");
            TotalAreaProperty = FindFeature<PropertyReal>("TotalArea");
            TotalHeightProperty = FindFeature<PropertyReal>("TotalHeight");
            PartingRatioProperty = FindFeature<PropertyReal>("PartingRatio");
            DraftAngleProperty = FindFeature<PropertyReal2>("DraftAngle");
            DiameterProperty = FindFeature<PropertyReal>("Diameter");
            FilletIncrementProperty = FindFeature<PropertyReal>("FilletIncrement");
            FilletRatioProperty = FindFeature<PropertyReal2>("FilletRatio");
            // This is the only lookup whose result is used with a null check, in Recalculate.
            RecalculateCommand = FindFeature<Command>("Recalculate");
            FilletRadiusProperty = FindFeature<PropertyReal2>("FilletRadius");
            FilletCenterHeightProperty = FindFeature<PropertyReal2>("FilletCenterHeight");
            WidthProperty = FindFeature<PropertyReal2>("Width");
            FilletInnerWidthProperty = FindFeature<PropertyReal2>("FilletInnerWidth");
            FilletOuterWidthProperty = FindFeature<PropertyReal2>("FilletOuterWidth");
            HeightProperty = FindFeature<PropertyReal2>("Height");
            FilletUpperHeightProperty = FindFeature<PropertyReal2>("FilletUpperHeight");
            FilletLowerHeightProperty = FindFeature<PropertyReal2>("FilletLowerHeight");
            ActualAreaProperty = FindFeature<PropertyReal>("ActualArea");
            CircumferenceProperty = FindFeature<PropertyReal>("Circumference");
            OffsetFactorProperty = FindFeature<PropertyReal>("OffsetFactor");
            // The enumeration types are assigned after the lookups, because both properties must
            // already be resolved. They tell bindings which enum the raw numbers belong to.
            CalculationBasisProperty.Type = typeof(ProfileCalculationBasis);
            ShapeProperty.Type = typeof(ProfileShape);
        }
        /// <summary>
        /// Initializes the <see cref="ProfileData"/> class.
        /// </summary>
        static ProfileData()
        {
            // The factory is registered under the name "ProfileData" when the type is first
            // initialised. Shared objects with that type name are then wrapped through
            // Create(IntPtr), using the handle as given.
            SharedTypeRegistry.RegisterFactory("ProfileData", new SharedTypeRegistry.FactoryMethod(Create));
        }
        #endregion
    }
}
