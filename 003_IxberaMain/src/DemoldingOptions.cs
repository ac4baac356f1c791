/*
 * Holds the settings for a demolding analysis: a projected parting plane, whether angles are
 * absolute, and three angle thresholds in degrees. Each setting is a property feature registered
 * in the constructor, and the typed accessors read and write through those properties. The static
 * Create, Deserialize and Serialize methods are marked as the entity construction and persistence
 * hooks. Serialize writes the five properties in a fixed order that Deserialize must read back in
 * the same order. Files whose manifest build number is 1862 or lower stored the three angles as
 * natural-number properties, which are read and copied over on load.
 */
using System;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Analysis;
using Ixbera.Main.Binding;

namespace Ixbera.Main
{
    public sealed class DemoldingOptions : PresentableEntity
    {
        #region Interface.
        public PartingPlane ProjectedPartingPlane { get { return ProjectedPartingPlaneProperty.Value as PartingPlane; } set { ProjectedPartingPlaneProperty.Value = value; } }
        public bool AbsoluteAngles { get { return AbsoluteAnglesProperty.Boolean; } set { AbsoluteAnglesProperty.Boolean = value; } }
        public double OptimalAngle { get { return OptimalAngleProperty.Value; } set { OptimalAngleProperty.Value = value; } }
        public double FunctionalAngle { get { return FunctionalAngleProperty.Value; } set { FunctionalAngleProperty.Value = value; } }
        public double MarginalAngle { get { return MarginalAngleProperty.Value; } set { MarginalAngleProperty.Value = value; } }
        public IPropertyEntity ProjectedPartingPlaneProperty { get; }
        public IPropertyLogical AbsoluteAnglesProperty { get; }
        public IPropertyReal OptimalAngleProperty { get; }
        public IPropertyReal FunctionalAngleProperty { get; }
        public IPropertyReal MarginalAngleProperty { get; }
        #endregion

        #region Initialization.
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // Returns null for any requested type other than DemoldingOptions, so this factory
            // only builds its own type, using the requested id.
            entity = (context.EntityType == typeof(DemoldingOptions)) ? new DemoldingOptions(context.EntityId) : null;
        }
        /// <summary>
        /// No extra setup after construction; every default comes from the constructor.
        /// </summary>
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
        }
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            var s = entity as DemoldingOptions;
            if (s != null)
            {
                context.Deserialize(s.ProjectedPartingPlaneProperty);
                context.Deserialize(s.AbsoluteAnglesProperty);
                // Builds newer than 1862 store the angles as reals; older ones store them as
                // natural-number properties in the same position.
                if (context.Manifest.Version.Build > 1862)
                {
                    context.Deserialize(s.OptimalAngleProperty);
                    context.Deserialize(s.FunctionalAngleProperty);
                    context.Deserialize(s.MarginalAngleProperty);
                }
                else
                {
                    var x1 = new PropertyNatural();
                    var x2 = new PropertyNatural();
                    var x3 = new PropertyNatural();
                    context.Deserialize(x1);
                    context.Deserialize(x2);
                    context.Deserialize(x3);
                    // Old values map to the angles by position: first optimal, then functional,
                    // then marginal.
                    s.OptimalAngleProperty.Value = x1.Value;
                    s.FunctionalAngleProperty.Value = x2.Value;
                    s.MarginalAngleProperty.Value = x3.Value;
                }
            }
        }
        /// <summary>
        /// This order must stay in step with the newer branch of Deserialize; inserting or
        /// reordering a property would break the reading of existing files.
        /// </summary>
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            var s = entity as DemoldingOptions;
            if (s != null)
            {
                context.Serialize(s.ProjectedPartingPlaneProperty);
                context.Serialize(s.AbsoluteAnglesProperty);
                context.Serialize(s.OptimalAngleProperty);
                context.Serialize(s.FunctionalAngleProperty);
                context.Serialize(s.MarginalAngleProperty);
            }
        }
        /// <summary>
        /// The parameterless constructor gives a fresh random id; the id overload is what Create
        /// uses to rebuild an entity with its stored id.
        /// </summary>
        public DemoldingOptions() : this(UniqueId.CreateFromPRNG()) { }
        public DemoldingOptions(UniqueId id) : base(id)
        {
            AddFeature(ProjectedPartingPlaneProperty = new PropertyEntity()
            {
                Caption = Format.Caption("ProjectedPartingPlane"),
                Editable = true,
                Creator = new PartingPlaneCreator(),
                Selector = new PartingPlaneSelector(),
                Unlinking = true
            });
            AddFeature(AbsoluteAnglesProperty = new PropertyLogical()
            {
                Caption = Format.Caption("AbsoluteAngles"),
                Boolean = false,
            });
            // Each angle is rounded to one decimal and clamped to 0 to 90 degrees, e.g. 12.34
            // becomes 12.3 and 95.37 becomes 90; defaults are 15, 3 and 2 for optimal, functional
            // and marginal.
            AddFeature(OptimalAngleProperty = new PropertyReal()
            {
                Caption = Format.Caption("OptimalAngle"),
                Unit = "deg",
                Coercion = x => Function.Clamp(Function.Round(x, 1), 0, 90),
                Precision = 1,
                Value = 15
            });
            AddFeature(FunctionalAngleProperty = new PropertyReal()
            {
                Caption = Format.Caption("FunctionalAngle"),
                Unit = "deg",
                Coercion = x => Function.Clamp(Function.Round(x, 1), 0, 90),
                Precision = 1,
                Value = 3
            });
            AddFeature(MarginalAngleProperty = new PropertyReal()
            {
                Caption = Format.Caption("MarginalAngle"),
                Unit = "deg",
                Coercion = x => Function.Clamp(Function.Round(x, 1), 0, 90),
                Precision = 1,
                Value = 2
            });
        }
        #endregion
    }
}
