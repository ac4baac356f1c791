/*
 * Models an editable cylinder primitive whose radius, height, sweep angle pair and closed and
 * inverted flags live in property objects registered as features. A change to any of these
 * parameters raises ValueChanged, which marks the model modified and rebuilds its modulus, its
 * render mesh through CylinderMesh.Create and its alignment. Volume and surface area are computed
 * analytically from the same parameters, by scaling a full cylinder by the fraction of the turn
 * that the sweep covers. Static factory methods build instances either through the persistence
 * framework (construct, deserialize, initialize) or directly into a project. Serialization writes
 * base data before the five parameters, in a fixed order that deserialization mirrors.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Cascade;
using Function = Ixbera.Base.Math.Function;

namespace Ixbera.Main.Modeling.Primitives
{
    public sealed class Cylinder
        : Primitive
    {
        #region Synopsis

        /// <summary>
        /// Marker
        /// </summary>
        public static InteractiveIcon Icon { get; } = new RenderIcon( "DesignPrimitiveCylinder" );

        #endregion

        #region Property

        /// <summary>
        /// Get or set the builder.
        /// </summary>
        /// <remarks>
        /// No validation to ensure builder decorator is retained.
        /// </remarks>
        public new CylinderBuilder Builder
        {
            // The as cast yields null rather than throwing when the stored builder is of another
            // type.
            get => BuilderProperty.Value as CylinderBuilder;
            set => BuilderProperty.Value = value;
        }

        /// <summary>
        /// Get or set the radius property.
        /// </summary>
        public double Radius
        {
            get => RadiusProperty.Value;
            set => RadiusProperty.Value = value;
        }

        /// <summary>
        /// Get or set the height property.
        /// </summary>
        public double Height
        {
            get => HeightProperty.Value;
            set => HeightProperty.Value = value;
        }

        /// <summary>
        /// Get or set the angle property.
        /// </summary>
        public Real2 Angle
        {
            get => AngleProperty.Value;
            set => AngleProperty.Value = value;
        }

        /// <summary>
        /// Get or set the closed property.
        /// </summary>
        public bool Closed
        {
            get => ClosedProperty.Boolean;
            set => ClosedProperty.Boolean = value;
        }

        /// <summary>
        /// Get or set the inverted property.
        /// </summary>
        public bool Inverted
        {
            get => InvertedProperty.Boolean;
            set => InvertedProperty.Boolean = value;
        }

        /// <summary>
        /// Get the radius property.
        /// </summary>
        public IPropertyReal RadiusProperty { get; }

        /// <summary>
        /// Get the height property.
        /// </summary>
        public IPropertyReal HeightProperty { get; }

        /// <summary>
        /// Get the angle property.
        /// </summary>
        public IPropertyReal2 AngleProperty { get; }      

        /// <summary>
        /// Get the closed property.
        /// </summary>  
        public IPropertyLogical ClosedProperty { get; }

        /// <summary>
        /// Get the inverted property.
        /// </summary>
        public IPropertyLogical InvertedProperty { get; }

        #endregion

        #region Function

        public override double FindSolidVolume( )
        {
            // Fraction of a full turn that the solid occupies; it stays 1.0 when closed, so the
            // result is the full πr²h.
            Double value = 1.0;

            if ( !Closed )
            {
                // The else branch covers sweeps that wrap through 0°: Angle (300, 60) gives (360 −
                // 300 + 60) / 360 = 1/3. Equal angles also land there and give a full turn, 1.0.
                if ( Angle.X1 < Angle.X2 )
                {
                    value = ( Angle.X2 - Angle.X1 ) / 360.0;
                }
                else
                {
                    value = ( 360.0 - Angle.X1 + Angle.X2 ) / 360.0;
                }

                // Inverted keeps the complementary sector: the default Angle (0, 270) gives 0.75,
                // and inverted it gives 0.25.
                if ( Inverted )
                {
                    value = 1.0 - value;
                }
            }

            // Worked default: open, Angle (0, 270), radius 10 and height 30 give 0.75 × 30 × 100 ×
            // π ≈ 7068.6.
            return value * Height * Function.Pow( Radius, 2.0 ) * Constant.Pi;
        }

        public override double FindSurfaceArea( )
        {
            // scale is the swept fraction, computed as in FindSolidVolume; value accumulates the
            // area.
            Double scale = 1.0;
            Double value = 0.0;

            if ( !Closed )
            {
                if ( Angle.X1 < Angle.X2 )
                {
                    scale = ( Angle.X2 - Angle.X1 ) / 360.0;
                }
                else
                {
                    scale = ( 360.0 - Angle.X1 + Angle.X2 ) / 360.0;
                }

                if ( Inverted )
                {
                    scale = 1.0 - scale;
                }

                // An open sector adds two flat rectangular cut faces, each radius by height, and
                // these are not scaled by the sweep.
                value += 2.0 * Radius * Height;
            }

            // Both end caps (2πr²) and the lateral wall (2πrh) scale with the sweep. Default open
            // cylinder: 600 + 0.75 × (200π + 600π) ≈ 2485.0; closed: 800π ≈ 2513.3.
            value += scale * ( Constant.TwoPi * Function.Pow( Radius, 2.0 ) +
                               Constant.TwoPi * Radius * Height );

            return value;
        }

        public void CopyFrom( Cylinder source )
        {
            if ( source == null )
            {
                throw new ArgumentNullException( "The source reference cannot be null." );
            }

            // Delegates to source.CopyTo, so both directions share one copy routine, base data
            // included.
            source.CopyTo( this );
        }

        public void CopyTo( Cylinder target )
        {
            if ( target == null )
            {
                throw new ArgumentNullException( "The target reference cannot be null." );
            }

            /* Invoke inherited method first! */
            base.CopyTo( target );

            /* At this point, only the construction parameters are allowed to be copied! */
            target.Radius   = Radius;
            // These assignments, like the Radius one above, go through the target's property
            // objects, so coercion applies and the target's HandleParameterChanged subscriptions
            // can rebuild its mesh once per parameter.
            target.Height   = Height;
            target.Angle    = Angle;
            target.Closed   = Closed;
            target.Inverted = Inverted;
        }

        #endregion

        #region Framework

        /// <summary>
        /// Constructor
        /// </summary>
        private Cylinder( CylinderBuilder builder )
            : this( UniqueId.CreateFromPRNG( ), builder )
        {   }
        
        /// <summary>
        /// Constructor
        /// </summary>
        private Cylinder( UniqueId id, CylinderBuilder builder )
            : base( id, builder )
        {
            // Radius is coerced into [0, Double.MaxValue], so negative input becomes 0, for which
            // CylinderMesh clears the mesh. Default 10.
            var radiusProperty = new PropertyReal
            {
                Caption = Format.Caption( "Radius" ),
                Coercion = ( x ) => Function.Clamp( x, 0.0, Double.MaxValue ),
                Value = 10.0
            };
            var radius = RadiusProperty = radiusProperty;

            AddFeature( radius );

            // Height gets the same clamp as radius; default 30.
            var heightProperty = new PropertyReal
            {
                Caption = Format.Caption( "Height" ),
                Coercion = ( x ) => Function.Clamp( x, 0.0, Double.MaxValue ),
                Value = 30.0
            };
            var height = HeightProperty = heightProperty;

            AddFeature( height );

            // Both angle components, in degrees, are wrapped into the 0–360 range by
            // Function.Repeat and step by one degree. The default (0, 270) is a three-quarter
            // sector.
            var angleProperty = new PropertyReal2
            {
                Caption = Format.Caption( "Angle" ),
                Increment = x => x + 1.0,
                Decrement = x => x - 1.0,
                Coercion = ( x ) => Function.Repeat( x, 0.0, 360.0 ),
                Value = new Real2( 0.0, 270.0 )
            };
            var angle= AngleProperty = angleProperty;

            AddFeature( angle );

            // Closed defaults to false, so a new cylinder shows the open sector given by Angle.
            var closedProperty = new PropertyLogical( )
            {
                Caption = Format.Caption( "Closed" ),
                Boolean = false
            };
            var closed = ClosedProperty = closedProperty;

            AddFeature( closed );

            var invertedProperty = new PropertyLogical( )
            {
                Caption = Format.Caption( "Inverted" ),
                Boolean = false
            };
            closed = InvertedProperty = invertedProperty;

            AddFeature( closed );
            
            // The initial mesh is built before any handler is attached, so the initial values set
            // above never reach HandleParameterChanged.
            UpdateModulus( );
            UpdateMesh( );

            /* Install parameter state change handlers for updating tasks */
            RadiusProperty.ValueChanged   += HandleParameterChanged;
            // All five parameters share one handler, so a single change triggers the whole rebuild
            // sequence.
            HeightProperty.ValueChanged   += HandleParameterChanged;
            AngleProperty.ValueChanged    += HandleParameterChanged;
            ClosedProperty.ValueChanged   += HandleParameterChanged;
            InvertedProperty.ValueChanged += HandleParameterChanged;
        }

        protected override void UpdateBuilder( )
        {
            // The base builder state is updated first; then the five construction parameters are
            // pushed into the CylinderBuilder.
            base.UpdateBuilder( );

            Builder.Radius   = Radius;
            Builder.Height   = Height;
            Builder.Angle    = Angle;
            Builder.Closed   = Closed;
            Builder.Inverted = Inverted;
        }

        protected override void UpdateMesh( )
        {
            base.UpdateMesh( );

            /* Perform mesh update operation */
            try
            {
                // Tessellation is fixed at Medium, which CylinderMesh maps to 64 segments per full
                // turn, with a Basic wireframe.
                CylinderMesh.Create
                (
                    Data.Mesh,
                    Radius,
                    Height,
                    Angle,
                    Closed,
                    Inverted,
                    MeshTesselationDetail.Medium,
                    MeshWireframeDetail.Basic
                );
            }
            catch ( Exception e )
            {
                // A failure is reported in a dialog instead of propagating, so a parameter change
                // that cannot be meshed does not throw out of the ValueChanged handler or the
                // constructor.
                var dialog = new DialogFailure( e.Message );

                dialog.Open( );
            }
        }

        /// <summary>
        /// Called when any parameter state has changed.
        /// </summary>
        private void HandleParameterChanged( Object sender, EventArgs e )
        {
            // Order: the modified flag, then the modulus, the mesh, and last the alignment, which
            // runs after the mesh is rebuilt.
            Modified = true;

            UpdateModulus( );
            UpdateMesh( );
            UpdateMeshAlignment( );
        }

        #endregion

        #region Factory

        /// <summary>
        /// Method to initiate construction.
        /// </summary>
        [EntityConstruction]
        public static void Create( IEntityConstructionContext context, out IEntity entity )
        {
            var cylinderBuilder = Application.Instance.ModelingKernel.CreatePrimitiveCylinderBuilder( );

            // For any requested type other than exactly Cylinder, the out entity is null. The
            // stored entity id is reused here, whereas the builder-only constructor generates a
            // fresh id with UniqueId.CreateFromPRNG.
            entity = context.EntityType == typeof( Cylinder ) ? new Cylinder( context.EntityId, cylinderBuilder ) : null;
        }

        /// <summary>
        /// Method to perform first-stage deserialization after construction has occurred.
        /// </summary>
        [EntityDeserialization]
        public static void Deserialize( IEntityDeserializationContext context, IEntity entity )
        {
            if ( entity is Cylinder cylinder )
            {
                /* This is important from an inheritance point of view.
                 * The base class has an awareness of its parent, and needs to look-up the implementation.
                 * Ensure to deserialize base class owned properties first. */
                if ( context.Manifest.Version.Build < 2602u )
                {
                    // Content whose manifest build is below 2602 is read property by property in
                    // this fixed order, not through Primitive.Deserialize. In both branches the
                    // five cylinder parameters are read last, after every base-owned property.
                    context.Deserialize( cylinder.LateralAlignmentProperty );
                    context.Deserialize( cylinder.HorizontalAlignmentProperty );
                    context.Deserialize( cylinder.VerticalAlignmentProperty );

                    context.Deserialize( cylinder.DataProperty );
                    context.Deserialize( cylinder.PositionProperty );
                    context.Deserialize( cylinder.RotationProperty );
                    context.Deserialize( cylinder.ScaleProperty );
                    context.Deserialize( cylinder.FilletProperty );

                    context.Deserialize( cylinder.RadiusProperty );
                    context.Deserialize( cylinder.HeightProperty );
                    context.Deserialize( cylinder.AngleProperty );
                    context.Deserialize( cylinder.ClosedProperty );
                    context.Deserialize( cylinder.InvertedProperty );
                }
                else
                {
                    // Newer content delegates base data to Primitive.Deserialize, matching
                    // Serialize, which writes Primitive data before the same five parameters in
                    // the same order.
                    Primitive.Deserialize( context, cylinder );

                    context.Deserialize( cylinder.RadiusProperty );
                    context.Deserialize( cylinder.HeightProperty );
                    context.Deserialize( cylinder.AngleProperty );
                    context.Deserialize( cylinder.ClosedProperty );
                    context.Deserialize( cylinder.InvertedProperty );
                }
            }  
        }

        /// <summary>
        /// Method to perform second-stage deserialization after initialization has occurred.
        /// </summary>
        [EntityInitialization]
        public static void Initialize( IEntityInitializationContext context, IEntity entity )
        {
            if ( entity is Cylinder cylinder )
            {
                // The workspace taken from the environment becomes the only entry of the list
                // passed to Initialize, as in Create(ProjectData, ProjectWorkspace).
                context.Environment.TryFind( out ProjectWorkspace workspace );

                var list = new EntityList( )
                {
                    workspace
                };

                cylinder.Initialize( list );

                // After initialization, the render mesh is produced by converting the stored shape
                // rather than by calling CylinderMesh.
                var converter = Application.Instance.ModelingKernel.CreateModelConverter( );
                {
                    converter.Shape = cylinder.Data.Shape;
                    converter.Mesh  = cylinder.Data.Mesh;
                }

                var task = converter.ShapeToMesh( );
                {
                    // Execute followed by Await runs the conversion and waits for it, so the mesh
                    // is filled before this method returns.
                    task.Execute( );
                    task.Await( );
                }
            }
        }

        /// <summary>
        /// Method to perform serialization.
        /// </summary>
        [EntitySerialization]
        public static void Serialize( IEntitySerializationContext context, IEntity entity )
        {
            if ( entity is Cylinder cylinder )
            {
                // Base data comes first, then the five parameters; Deserialize reads them in this
                // same order.
                Primitive.Serialize( context, cylinder );

                context.Serialize( cylinder.RadiusProperty );
                context.Serialize( cylinder.HeightProperty );
                context.Serialize( cylinder.AngleProperty );
                context.Serialize( cylinder.ClosedProperty );
                context.Serialize( cylinder.InvertedProperty );
            }	
        }

        /// <summary>
        /// Create and initialize a new Cylinder.
        /// </summary>
        public static Cylinder Create( ProjectData data, ProjectWorkspace workspace )
        {
            var cylinderBuilder = Application.Instance.ModelingKernel.CreatePrimitiveCylinderBuilder( );
            // Uses the constructor that generates a new id. The pre-increment makes the first
            // cylinder in a project whose count is 0 "Cylinder 1".
            var cylinder = new Cylinder( cylinderBuilder )
            {
                Name = string.Format( "{0} {1}", "Cylinder", ++data.PrimitiveCylinderCount )
            };

            var list = new EntityList( )
            {
                workspace
            };
            cylinder.Initialize( list );

            // The model is initialized with the workspace before it is added to the project data.
            data.AddModel( cylinder );

            return cylinder;
        }

        #endregion
    }
}
