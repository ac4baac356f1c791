/*
 * Models an ellipsoid primitive whose shape comes from five bound properties: semidiameters, cap
 * depths, an angle range, and the Closed and Inverted flags. Any change to one of them marks the
 * entity modified and rebuilds its modulus, mesh and alignment through one shared handler. Volume
 * is computed in closed form; surface area combines closed-form terms with nested numeric
 * integration from MathNet. Static factory methods create, serialize, deserialize and initialize
 * entities, and deserialization branches on the manifest build number. The constructor creates
 * every property before the first modulus and mesh build, and only subscribes the change handler
 * afterwards.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using MathNet.Numerics;

namespace Ixbera.Main.Modeling.Primitives
{
   public sealed class Ellipsoid : Primitive
   {
      #region Public properties

      public EllipsoidBuilder Builder
      {
         // Yields null if the shared builder property holds something other than an
         // EllipsoidBuilder.
         get => BuilderProperty.Value as EllipsoidBuilder;
         set => BuilderProperty.Value = value;
      }

      public Real3 Semidiameter
      {
         get => SemidiameterProperty.Value;
         set => SemidiameterProperty.Value = value;
      }

      public Real2 Cap
      {
         get => CapProperty.Value;
         set => CapProperty.Value = value;
      }

      public Real2 Angle
      {
         get => AngleProperty.Value;
         set => AngleProperty.Value = value;
      }

      public bool Closed
      {
         get => ClosedProperty.Boolean;
         set => ClosedProperty.Boolean = value;
      }

      public bool Inverted
      {
         get => InvertedProperty.Boolean;
         set => InvertedProperty.Boolean = value;
      }

      #endregion

      #region Public read-only properties

      public new static InteractiveIcon Icon { get; } = new RenderIcon("DesignPrimitiveEllipsoid");

      public IPropertyReal3 SemidiameterProperty { get; }

      public IPropertyReal2 CapProperty { get; }

      public IPropertyReal2 AngleProperty { get; }

      public IPropertyLogical ClosedProperty { get; }

      public IPropertyLogical InvertedProperty { get; }

      #endregion

      #region Public methods

      /// <summary>
      /// Multiplies a*b by the angular span and by a height term that subtracts the two caps. With
      /// a=15, b=10, c=5, no caps and Closed, the height term is 5 + (-125 - 125)/150 = 10/3,
      /// giving 150 * 2π * 10/3 = 1000π, the full ellipsoid. Cap.X1 = c drops the term to c/3,
      /// which halves the volume.
      /// </summary>
      public override double FindSolidVolume()
      {
         var a = Semidiameter.X1;
         var b = Semidiameter.X2;
         var c = Semidiameter.X3;

         var phi1 = 0.0;
         var phi2 = 2.0 * System.Math.PI;

         var zb0 = Cap.X1;
         var zb1 = Cap.X2;

         // When open, the span comes from Angle in degrees. The default 0..270 gives 3π/2 and so
         // 750π for the default ellipsoid.
         if (!Closed)
         {
            phi1 = Angle.X1 * (System.Math.PI / 180.0);
            phi2 = Angle.X2 * (System.Math.PI / 180.0);

            // Swapping selects the complementary sector. For example, 0..270 becomes 270..0, which
            // the wrap below turns into a 90° span.
            if (Inverted)
               (phi1, phi2) = (phi2, phi1);

            // Adds a full turn so the span stays positive when the range crosses 0°.
            if (phi1 > phi2)
               phi2 += 2.0 * System.Math.PI;
         }

         return a * b * (phi2 - phi1) * (c - ((zb0 + zb1) / 2.0) + (Function.Pow(zb0 - c, 3.0) - Function.Pow(c - zb1, 3.0)) / (6.0 * Function.Pow(c, 2.0)));
      }

      public override double FindSurfaceArea()
      {
         var a = Semidiameter.X1;
         var b = Semidiameter.X2;
         var c = Semidiameter.X3;

         var s = 0.0;

         var phi1 = 0.0;
         var phi2 = 2.0 * System.Math.PI;

         // Converts the cap depths into heights from the centre along the third axis, so zero caps
         // give -c and c.
         var zb0 = Cap.X1 - c;
         var zb1 = c - Cap.X2;

         if (!Closed)
         {
            phi1 = Angle.X1 * (System.Math.PI / 180.0);
            phi2 = Angle.X2 * (System.Math.PI / 180.0);

            if (Inverted)
               (phi1, phi2) = (phi2, phi1);

            if (phi1 > phi2)
               phi2 += 2.0 * System.Math.PI;

            // d1 and d3 scale the half-ellipse cut faces that close the sector at phi1 and phi2.
            // Each face adds (d/c) times the integral of sqrt(c² - z²) between the cut heights.
            // With a=15, c=5, phi1=0 and no caps, d1=15 and d2=75π, so the face adds 37.5π after
            // the halving below.
            var d1 = Function.Sqrt(Function.Pow(b * Function.Sin(phi1), 2.0) + Function.Pow(a * Function.Cos(phi1), 2.0));
            var d2 = d1 / c * (zb1 * Function.Sqrt(c * c - zb1 * zb1) - zb0 * Function.Sqrt(c * c - zb0 * zb0)) + c * d1 * (Function.Arcsin(zb1 / c) - Function.Arcsin(zb0 / c));

            var d3 = Function.Sqrt(Function.Pow(b * Function.Sin(phi2), 2.0) + Function.Pow(a * Function.Cos(phi2), 2.0));
            var d4 = d3 / c * (zb1 * Function.Sqrt(c * c - zb1 * zb1) - zb0 * Function.Sqrt(c * c - zb0 * zb0)) + c * d3 * (Function.Arcsin(zb1 / c) - Function.Arcsin(zb0 / c));

            s += (d2 + d4) / 2.0;
         }

         // Local function that integrates the surface element over the azimuth from phi1 to phi2.
         // It reads phi1 and phi2 when it is called, so it sees the values after the swap and wrap
         // above.
         double Inner(double phi)
         {
            return MathNet.Numerics.Integrate.OnClosedInterval((theta) =>
            {
               var x = Function.Pow(a * b * Function.Cos(phi), 2.0) + Function.Pow(c * Function.Sin(phi), 2.0) * (Function.Pow(b * Function.Cos(theta), 2.0) + Function.Pow(a * Function.Sin(theta), 2.0));

               return Function.Sqrt(x);
            }, phi1, phi2);
         }

         // The outer integral runs over the polar angle between the two cut heights, from 0 to π
         // when there are no caps.
         var d5 = MathNet.Numerics.Integrate.OnClosedInterval((phi) => Function.Sin(phi) * Inner(phi), Function.Arccos(zb1 / c), Function.Arccos(zb0 / c));
         s += d5;

         // Adds the flat elliptic cap discs clipped to the angular span. A zero cap gives a factor
         // of 0 and adds nothing, while Cap.X1 = c with Closed adds the full πab.
         var d6 = a * Function.Sqrt(1.0 - Function.Pow((Cap.X1 - c) / c, 2.0)) * b * Function.Sqrt(1.0 - Function.Pow((Cap.X1 - c) / c, 2.0)) * (phi2 - phi1) / 2.0;
         var d7 = a * Function.Sqrt(1.0 - Function.Pow((c - Cap.X2) / c, 2.0)) * b * Function.Sqrt(1.0 - Function.Pow((c - Cap.X2) / c, 2.0)) * (phi2 - phi1) / 2.0;
         s += d6;
         s += d7;

         return s;
      }

      /// <summary>
      /// Delegates to the source's CopyTo so the copy logic lives in one place.
      /// </summary>
      public void CopyFrom(Ellipsoid source)
      {
         if (source is null)
            throw new ArgumentNullException(@"The source reference cannot be null.");

         source.CopyTo(this);
      }

      public void CopyTo(Ellipsoid target)
      {
         if (target is null)
            throw new ArgumentNullException(@"The target reference cannot be null.");

         // Base state is copied first, then the five ellipsoid parameters. Each assignment goes
         // through the target's properties, including their coercion and change subscriptions.
         base.CopyTo(target);

         target.Semidiameter = Semidiameter;
         target.Cap = Cap;
         target.Angle = Angle;
         target.Closed = Closed;
         target.Inverted = Inverted;
      }

      #endregion

      #region Protected methods

      /// <summary>
      /// Runs the base update first, then pushes the current parameters into the kernel builder.
      /// </summary>
      protected override void UpdateBuilder()
      {
         base.UpdateBuilder();

         Builder.Semidiameter = Semidiameter;
         Builder.Cap = Cap;
         Builder.Angle = Angle;
         Builder.Closed = Closed;
         Builder.Inverted = Inverted;
      }

      /// <summary>
      /// Regenerates the mesh into Data.Mesh at medium tessellation with a basic wireframe.
      /// Failures are shown in a failure dialog instead of being thrown, so the constructor and the
      /// change handler continue.
      /// </summary>
      protected override void UpdateMesh()
      {
         base.UpdateMesh();

         try
         {
            EllipsoidMesh.Create(Data.Mesh, Semidiameter, Cap, Angle, Closed, Inverted, MeshTesselationDetail.Medium, MeshWireframeDetail.Basic);
         }
         catch (Exception e)
         {
            var dialog = new DialogFailure(e.Message);
            dialog.Open();
         }
      }

      #endregion

      #region Callback functions

      /// <summary>
      /// Shared by all five parameter properties. It marks the entity modified, then rebuilds the
      /// modulus, mesh and alignment in that order.
      /// </summary>
      void HandleParameterChanged(object sender, EventArgs e)
      {
         Modified = true;

         UpdateModulus();
         UpdateMesh();
         UpdateMeshAlignment();
      }

      #endregion

      #region Factory methods

      /// <summary>
      /// Always creates a kernel builder. It yields an Ellipsoid with the context's id only when
      /// the requested type is exactly Ellipsoid, and null otherwise.
      /// </summary>
      [EntityConstruction]
      public static new void Create(IEntityConstructionContext context, out IEntity entity)
      {
         var builder = Application.Instance.ModelingKernel.CreatePrimitiveEllipsoidBuilder();
         entity = context.EntityType == typeof(Ellipsoid) ? new Ellipsoid(context.EntityId, builder) : null;
      }

      [EntityDeserialization]
      public static new void Deserialize(IEntityDeserializationContext context, IEntity entity)
      {
         if (entity is Ellipsoid ellipsoid)
         {
            // Builds below 2602 read the inherited properties one by one in this fixed order
            // instead of through Primitive.Deserialize. The order must match the stored stream.
            if (context.Manifest.Version.Build < 2602)
            {
               context.Deserialize(ellipsoid.LateralAlignmentProperty);
               context.Deserialize(ellipsoid.HorizontalAlignmentProperty);
               context.Deserialize(ellipsoid.VerticalAlignmentProperty);

               context.Deserialize(ellipsoid.DataProperty);

               context.Deserialize(ellipsoid.PositionProperty);
               context.Deserialize(ellipsoid.RotationProperty);
               context.Deserialize(ellipsoid.ScaleProperty);
               context.Deserialize(ellipsoid.FilletProperty);

               context.Deserialize(ellipsoid.SemidiameterProperty);
               context.Deserialize(ellipsoid.CapProperty);
               context.Deserialize(ellipsoid.AngleProperty);
               context.Deserialize(ellipsoid.ClosedProperty);
               context.Deserialize(ellipsoid.InvertedProperty);
            }
            else
            {
               // Newer streams read the base part first, then the five parameters in the same
               // order Serialize writes them.
               Primitive.Deserialize(context, ellipsoid);

               context.Deserialize(ellipsoid.SemidiameterProperty);
               context.Deserialize(ellipsoid.CapProperty);
               context.Deserialize(ellipsoid.AngleProperty);
               context.Deserialize(ellipsoid.ClosedProperty);
               context.Deserialize(ellipsoid.InvertedProperty);
            }
         }
      }

      [EntityInitialization]
      public static new void Initialize(IEntityInitializationContext context, IEntity entity)
      {
         if (entity is Ellipsoid ellipsoid)
         {
            // The lookup result is not checked; whatever ends up in workspace is placed in the
            // list.
            context.Environment.TryFind<ProjectWorkspace>(out var workspace);

            var list = new EntityList()
            {
               workspace
            };

            ellipsoid.Initialize(list);

            var converter = Application.Instance.ModelingKernel.CreateModelConverter();
            converter.Shape = ellipsoid.Data.Shape;
            converter.Mesh = ellipsoid.Data.Mesh;

            // Converts the shape to a mesh synchronously: Execute starts the task and Await blocks
            // until it finishes.
            var task = converter.ShapeToMesh();
            task.Execute();
            task.Await();
         }
      }

      [EntitySerialization]
      public static new void Serialize(IEntitySerializationContext context, IEntity entity)
      {
         if (entity is Ellipsoid ellipsoid)
         {
            // The write order here must mirror the newer branch of Deserialize.
            Primitive.Serialize(context, ellipsoid);

            context.Serialize(ellipsoid.SemidiameterProperty);
            context.Serialize(ellipsoid.CapProperty);
            context.Serialize(ellipsoid.AngleProperty);
            context.Serialize(ellipsoid.ClosedProperty);
            context.Serialize(ellipsoid.InvertedProperty);
         }
      }

      /// <summary>
      /// Builds an ellipsoid for the user, initialises it against the workspace and registers it
      /// with the project data.
      /// </summary>
      public static Ellipsoid Create(ProjectData data, ProjectWorkspace workspace)
      {
         var builder = Application.Instance.ModelingKernel.CreatePrimitiveEllipsoidBuilder();
         var entity = new Ellipsoid(builder)
         {
            Name = $@"{@"Ellipsoid"} {++data.PrimitiveEllipsoidCount}"
         };

         var list = new EntityList()
         {
            workspace
         };

         entity.Initialize(list);
         data.AddModel(entity);

         return entity;
      }

      #endregion

      #region Constructors

      /// <summary>
      /// New entities take a fresh PRNG-based id.
      /// </summary>
      Ellipsoid(EllipsoidBuilder builder)

         : this(UniqueId.CreateFromPRNG(), builder)
      {
      }

      Ellipsoid(UniqueId id, EllipsoidBuilder builder)

         : base(id, builder)
      {
         // Values are clamped to the range 0 to double.MaxValue; the default semidiameters are 15,
         // 10 and 5.
         var p1 = new PropertyReal3()
         {
            Caption = Format.Caption(@"Semidiameter"),
            Coercion = (x) => Function.Clamp(x, 0.0, double.MaxValue),
            Value = new Real3(15.0, 10.0, 5.0)
         };

         SemidiameterProperty = p1;

         AddFeature(p1);

         // A zero cap means no cut at either pole.
         var p2 = new PropertyReal2()
         {
            Caption = Format.Caption(@"Cap"),
            Coercion = (v) => Function.Clamp(v, 0.0, double.MaxValue),
            Value = Real2.Zero
         };

         CapProperty = p2;

         AddFeature(p2);

         // Values wrap into 0..360 and step by 1 degree. The default 0..270 leaves a three-quarter
         // sector while Closed is false.
         var p3 = new PropertyReal2()
         {
            Caption = Format.Caption(@"Angle"),
            Increment = (x) => x + 1.0,
            Decrement = (x) => x - 1.0,
            Coercion = (v) => Function.Repeat(v, 0.0, 360.0),
            Value = new Real2(0.0, 270.0)
         };

         AngleProperty = p3;

         AddFeature(p3);

         var p4 = new PropertyLogical()
         {
            Caption = Format.Caption(@"Closed"),
            Boolean = false
         };

         ClosedProperty = p4;

         AddFeature(p4);

         var p5 = new PropertyLogical()
         {
            Caption = Format.Caption(@"Inverted"),
            Boolean = false
         };

         InvertedProperty = p5;

         AddFeature(p5);

         // The first build runs before the handlers are attached, so setting the initial values
         // never triggers HandleParameterChanged.
         UpdateModulus();
         UpdateMesh();

         SemidiameterProperty.ValueChanged += HandleParameterChanged;
         CapProperty.ValueChanged += HandleParameterChanged;
         AngleProperty.ValueChanged += HandleParameterChanged;
         ClosedProperty.ValueChanged += HandleParameterChanged;
         InvertedProperty.ValueChanged += HandleParameterChanged;
      }

      #endregion
   }
}
