/*
 * Stores a camera pose as position, target and up vector, with a description, and can turn the
 * pose into a rotation or blend two poses. FindLookRotation builds an orthonormal frame from the
 * three vectors and expresses it in the workspace basis as a quaternion; Interpolate calls it on
 * both ends, slerps the rotations, and rebuilds position from a blended target and distance.
 * Create, Deserialize and Serialize handle the four stored properties, which are read and written
 * in the same order.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Math = System.Math;

namespace Ixbera.Main
{
    public sealed class CameraAngle : PresentableEntity
    {
        public string Description
        {
            get
            {
                return this.DescriptionProperty.Value;
            }
            set
            {
                this.DescriptionProperty.Value = value;
            }
        }
        public Real3 Position
        {
            get
            {
                return this.PositionProperty.Value;
            }
            set
            {
                this.PositionProperty.Value = value;
            }
        }
        public Real3 Target
        {
            get
            {
                return this.TargetProperty.Value;
            }
            set
            {
                this.TargetProperty.Value = value;
            }
        }
        public Real3 Upward
        {
            get
            {
                return this.UpwardProperty.Value;
            }
            set
            {
                this.UpwardProperty.Value = value;
            }
        }

        public IPropertyString DescriptionProperty
        {
            get;
        }
        public IPropertyReal3 PositionProperty
        {
            get;
        }
        public IPropertyReal3 TargetProperty
        {
            get;
        }
        public IPropertyReal3 UpwardProperty
        {
            get;
        }

        public Quaternion FindLookRotation(WorkspaceBasis basis)
        {
            // Right and up are rebuilt from cross products, so the stored Upward only sets the
            // roll and need not be perpendicular to the view direction; for a left-handed basis
            // the operands are swapped, which negates each cross product.
            Real3 forward = (this.Target - this.Position).Normalized;
            Real3 right = (basis.Handedness == Orientation.RightHanded ? Function.ProductCross(this.Upward, forward) : Function.ProductCross(forward, this.Upward)).Normalized;
            Real3 upward = (basis.Handedness == Orientation.RightHanded ? Function.ProductCross(forward, right) : Function.ProductCross(right, forward)).Normalized;

            // The columns are right, forward and up with no translation; multiplying by the basis
            // inverse expresses this frame in workspace axes, and only the upper-left 3x3 goes
            // into the quaternion.
            Real4x4 camera = Real4x4.FromColumns(new Real4(right, 0.0), new Real4(forward, 0.0), new Real4(upward, 0.0), new Real4(0.0, 0.0, 0.0, 1.0));
            Real4x4 rotated = Function.ProductMatrix(camera, basis.InverseMatrix);
            return Quaternion.FromRotationMatrix(Real3x3.FromColumns(rotated.GetColumn(0).XYZ, rotated.GetColumn(1).XYZ, rotated.GetColumn(2).XYZ));
        }

        /// <summary>
        /// Target and camera distance are blended linearly and orientation by slerp, so at t = 0.5
        /// with distances 10 and 20 the result sits 15 units from the midpoint of the two targets.
        /// Position is then placed along the rotated basis Backward from the new target, and Upward
        /// is the rotated basis Upward, so both come from the blended rotation rather than from
        /// either end's stored vectors. The result gets a new random id, and no description is
        /// copied.
        /// </summary>
        public static CameraAngle Interpolate(WorkspaceBasis basis, CameraAngle begin, CameraAngle end, double t)
        {
            Quaternion beginRotation = begin.FindLookRotation(basis);
            Quaternion endRotation = end.FindLookRotation(basis);

            double beginDistance = (begin.Position - begin.Target).Magnitude;
            double endDistance = (end.Position - end.Target).Magnitude;
            
            // Normalized after slerp so that Quaternion.Apply receives a unit rotation.
            Quaternion rotation = Quaternion.Slerp(beginRotation, endRotation, t).Normalized;
            
            CameraAngle result = new CameraAngle
            {
                Target = Function.Lerp(begin.Target, end.Target, t),
                Upward = Quaternion.Apply(rotation, basis.Upward)
            };
            result.Position = result.Target + Quaternion.Apply(rotation, basis.Backward) * Function.Lerp(beginDistance, endDistance, t);
            
            return result;
        }

        /// <summary>
        /// Builds the instance with the stored id; any other requested type leaves entity null.
        /// </summary>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            entity = context.EntityType == typeof(CameraAngle)
                ? new CameraAngle(context.EntityId)
                : null;
        }

        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            if (entity is CameraAngle cameraAngle)
            {
                context.Deserialize(cameraAngle.DescriptionProperty);
                context.Deserialize(cameraAngle.PositionProperty);
                context.Deserialize(cameraAngle.TargetProperty);
                context.Deserialize(cameraAngle.UpwardProperty);
            }
        }

        /// <summary>
        /// Writes the same four properties in the same order Deserialize reads them; keep the two
        /// methods in step.
        /// </summary>
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            if (entity is CameraAngle cameraAngle)
            {
                context.Serialize(cameraAngle.DescriptionProperty);
                context.Serialize(cameraAngle.PositionProperty);
                context.Serialize(cameraAngle.TargetProperty);
                context.Serialize(cameraAngle.UpwardProperty);
            }
        }

        /// <summary>
        /// New poses get a random id; the id overload serves Create.
        /// </summary>
        public CameraAngle() : this(UniqueId.CreateFromPRNG())
        { }

        public CameraAngle(UniqueId id) : base(id)
        {
            IPropertyString descriptionProperty = new PropertyString
            {
                Caption = Format.Caption(nameof(this.Description))
            };
            this.AddFeature(this.DescriptionProperty = descriptionProperty);

            IPropertyReal3 positionProperty = new PropertyReal3
            {
                Caption = Format.Caption(nameof(this.Position)),
                Precision = 1
            };
            this.AddFeature(this.PositionProperty = positionProperty);

            IPropertyReal3 targetProperty = new PropertyReal3
            {
                Caption = Format.Caption(nameof(this.Target)),
                Precision = 1
            };
            this.AddFeature(this.TargetProperty = targetProperty);

            IPropertyReal3 upwardProperty = new PropertyReal3
            {
                Caption = Format.Caption(nameof(this.Upward)),
                Precision = 1
            };
            this.AddFeature(this.UpwardProperty = upwardProperty);
        }
    }
}
