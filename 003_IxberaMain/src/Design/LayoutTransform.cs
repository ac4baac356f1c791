/*
 * Keeps a layout element's placement as two linked sets of scale, rotation and position values:
 * local ones, relative to the parent element's transform, and global ones. It also keeps a matrix
 * built from the global set, and that matrix's inverse. Each value lives in an editable property.
 * Writing a local value recomputes the globals through UpdateGlobal, and writing a global value
 * recomputes the locals through UpdateLocal; both then rebuild the matrices and push fresh globals
 * down to a compound element's children. Change handlers are attached only in OnInitialize, so
 * writes made before then recompute nothing. Static persistence hooks create, restore, initialize
 * and save instances.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;

namespace Ixbera.Main.Design
{
    public sealed class LayoutTransform : Ixbera.Main.Binding.PresentableEntity
    {
        // Settings
        public enum Components : ulong
        { GlobalComponents = 0,
          LocalComponents = 1,
          Matrix = 2,
          InverseMatrix = 3
        };

        // Overrides

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            // Handlers are attached here rather than in the constructor, so property values set
            // before initialization, such as restored ones, start no recomputation.
            SubscribeEvents();
            // Matrix and InverseMatrix are never serialized, so they are rebuilt here from the
            // current global values.
            UpdateMatrices();
        }

        protected override void OnDestroy()
        {
            // Detaching first means that clearing Element below, or any later property write, can
            // no longer reach UpdateGlobal or UpdateLocal, which both dereference Element.
            UnsubscribeEvents();

            Element = null;

            base.OnDestroy();
        }

        // Interface
        public LayoutElement Element
        {
            // The value is cast with as, so a stored value of any other type reads as null.
            get { return ElementProperty.Value as LayoutElement; }

            private set { ElementProperty.Value = value; }
        }

        public Components VisibleComponents
        {
            get { return (Components) VisibleComponentsProperty.Value; }

            set { VisibleComponentsProperty.Value = (ulong) value; }
        }

        public Real3 LocalPosition
        {
            get { return LocalPositionProperty.Value; }

            set { LocalPositionProperty.Value = value; }
        }

        public Quaternion LocalRotation
        {
            get { return LocalRotationProperty.Value; }

            set { LocalRotationProperty.Value = value; }
        }

        public Real3 LocalScale
        {
            get { return LocalScaleProperty.Value; }

            set { LocalScaleProperty.Value = value; }
        }

        public Real3 GlobalPosition
        {
            get { return GlobalPositionProperty.Value; }

            set { GlobalPositionProperty.Value = value; }
        }

        public Quaternion GlobalRotation
        {
            get { return GlobalRotationProperty.Value; }

            set { GlobalRotationProperty.Value = value; }
        }

        public Real3 GlobalScale
        {
            get { return GlobalScaleProperty.Value; }

            set { GlobalScaleProperty.Value = value; }
        }

        /// <summary>
        /// Written in this class only by UpdateMatrices, from GlobalScale, GlobalRotation and
        /// GlobalPosition.
        /// </summary>
        public Real4x4 Matrix
        {
            get { return MatrixProperty.Value; }

            private set { MatrixProperty.Value = value; }
        }

        public Real4x4 InverseMatrix
        {
            get { return InverseMatrixProperty.Value; }

            private set { InverseMatrixProperty.Value = value; }
        }

        /// <summary>
        /// Splits the matrix into scale, rotation and position and writes them as the global
        /// values. Once the instance is initialized, each write fires its own handler, so
        /// UpdateLocal runs three times. The first two passes combine the new value with the old
        /// remaining globals. Only after the last write do the locals, matrices and children
        /// reflect the whole matrix.
        /// </summary>
        public void ParseMatrix(Real4x4 matrix)
        {
            Real3 globalScale;
            Quaternion globalRotation;
            Real3 globalPosition;

            matrix.DecomposeTransformation(out globalScale, out globalRotation, out globalPosition);
            
            GlobalScale = globalScale;
            GlobalRotation = globalRotation;
            GlobalPosition = globalPosition;
        }

        /// <summary>
        /// Maps a global point into this transform's space through InverseMatrix. UpdateLocal calls
        /// it on the parent to get a child's local position.
        /// </summary>
        public Real3 GlobalToLocal(Real3 position)
        {
            return InverseMatrix.TransformPosition(position);
        }

        /// <summary>
        /// The reverse of GlobalToLocal, done through Matrix; UpdateGlobal calls it on the parent.
        /// Both depend on the matrices being current.
        /// </summary>
        public Real3 LocalToGlobal(Real3 position)
        {
            return Matrix.TransformPosition(position);
        }

        /// <summary>
        /// Derives the local values from the given globals, relative to the parent's global
        /// transform, then rebuilds the matrices and refreshes the children. The property writes
        /// inside raise change handlers that lead back into UpdateGlobal, and the guard on Sync is
        /// what these methods rely on to stop that loop, so Lock and Unlock stay paired around the
        /// whole body. Element must be set, because it is dereferenced without a null check.
        /// </summary>
        public void UpdateLocal(Real3 globalScale, Quaternion globalRotation, Real3 globalPosition)
        {
            // When Lock returns false, the call is dropped without touching any value.
            if (!LegacyFeedbackGuard.Lock(Sync))
            {
                return;
            }

            if (Element.Parent != null)
            {
                // Removes the parent's contribution, undoing the product in UpdateGlobal. With
                // componentwise products and a reciprocal Inverted, a parent scale of (2,2,2) and
                // a global scale of (2,6,2) give a local scale of (1,3,1).
                LocalScale = Element.Parent.Transform.GlobalScale.Inverted * globalScale;
                LocalRotation = Element.Parent.Transform.GlobalRotation.Inverted * globalRotation;
                LocalPosition = Element.Parent.Transform.GlobalToLocal(globalPosition);
            }
            else
            {
                // Without a parent, the local and global values are the same.
                LocalScale = globalScale;
                LocalRotation = globalRotation;
                LocalPosition = globalPosition;
            }

            // The matrices are rebuilt before the children are visited, because each child's
            // UpdateGlobal maps its position through this transform's Matrix via LocalToGlobal.
            UpdateMatrices();

            // Children keep their local values and get new globals from this transform's updated
            // ones. Each child recurses the same way into its own children, so the whole subtree
            // follows.
            if (Element is Compound compound)
            {
                foreach (var child in compound.Children)
                {
                    child.Transform.UpdateGlobal(
                        child.Transform.LocalScale,
                        child.Transform.LocalRotation,
                        child.Transform.LocalPosition
                    );
                }
            }

            LegacyFeedbackGuard.Unlock(Sync);
        }

        // Helpers
        private object Sync { get; }

        /// <summary>
        /// Holds the owning LayoutElement. Element reads and writes through it, and it is saved and
        /// restored by the persistence hooks.
        /// </summary>
        public IPropertyEntity ElementProperty { get; }

        public IPropertyEnumeration VisibleComponentsProperty { get; }

        public IPropertyReal3 LocalPositionProperty { get; }

        public IPropertyQuaternion LocalRotationProperty { get; }

        public IPropertyReal3 LocalScaleProperty { get; }

        public IPropertyReal3 GlobalPositionProperty { get; }

        public IPropertyQuaternion GlobalRotationProperty { get; }

        public IPropertyReal3 GlobalScaleProperty { get; }

        public IPropertyReal4x4 MatrixProperty { get; }

        public IPropertyReal4x4 InverseMatrixProperty { get; }

        /// <summary>
        /// Only VisibleComponents and the six local and global values get handlers. Element and the
        /// two matrices are read but not watched.
        /// </summary>
        private void SubscribeEvents()
        {
            VisibleComponentsProperty.ValueChanged += HandleVisibleComponentsChanged;

            LocalPositionProperty.ValueChanged += HandleLocalPositionChanged;
            LocalRotationProperty.ValueChanged += HandleLocalRotationChanged;
            LocalScaleProperty.ValueChanged += HandleLocalScaleChanged;

            GlobalPositionProperty.ValueChanged += HandleGlobalPositionChanged;
            GlobalRotationProperty.ValueChanged += HandleGlobalRotationChanged;
            GlobalScaleProperty.ValueChanged += HandleGlobalScaleChanged;
        }

        /// <summary>
        /// Must detach exactly the handlers that SubscribeEvents attached.
        /// </summary>
        private void UnsubscribeEvents()
        {
            VisibleComponentsProperty.ValueChanged -= HandleVisibleComponentsChanged;

            LocalPositionProperty.ValueChanged -= HandleLocalPositionChanged;
            LocalRotationProperty.ValueChanged -= HandleLocalRotationChanged;
            LocalScaleProperty.ValueChanged -= HandleLocalScaleChanged;

            GlobalPositionProperty.ValueChanged -= HandleGlobalPositionChanged;
            GlobalRotationProperty.ValueChanged -= HandleGlobalRotationChanged;
            GlobalScaleProperty.ValueChanged -= HandleGlobalScaleChanged;
        }

        /// <summary>
        /// Mirrors UpdateLocal: it composes the given locals with the parent's global transform to
        /// produce the globals, then rebuilds the matrices and recurses into the children. It is
        /// private, yet it is called on child transforms, which C# allows within the same class.
        /// With componentwise products, a parent scale of (2,2,2) and a local scale of (1,3,1) give
        /// a global scale of (2,6,2).
        /// </summary>
        private void UpdateGlobal(Real3 localScale, Quaternion localRotation, Real3 localPosition)
        {
            if (!LegacyFeedbackGuard.Lock(Sync))
            {
                return;
            }

            if (Element.Parent != null)
            {
                GlobalScale = Element.Parent.Transform.GlobalScale * localScale;
                GlobalRotation = Element.Parent.Transform.GlobalRotation * localRotation;
                // Uses the parent's Matrix, which is current because the parent runs
                // UpdateMatrices before it visits its children.
                GlobalPosition = Element.Parent.Transform.LocalToGlobal(localPosition);
            }
            else
            {
                GlobalScale = localScale;
                GlobalRotation = localRotation;
                GlobalPosition = localPosition;
            }

            UpdateMatrices();

            if (Element is Compound compound)
            {
                foreach (var c in compound.Children)
                {
                    c.Transform.UpdateGlobal(
                        c.Transform.LocalScale,
                        c.Transform.LocalRotation,
                        c.Transform.LocalPosition
                    );
                }
            }

            LegacyFeedbackGuard.Unlock(Sync);
        }

        private void UpdateMatrices()
        {
            // Matrix is written first because the inverse below is computed from it.
            Matrix = Real4x4.AffineTransformation(GlobalScale, GlobalRotation, GlobalPosition);
            InverseMatrix = Matrix.Inverted;
        }

        /// <summary>
        /// Shows exactly one group and hides the rest. A value that matches none of the four cases
        /// leaves visibility as it was. The constructor's defaults match the GlobalComponents case.
        /// </summary>
        private void HandleVisibleComponentsChanged(object sender, ValueChangedArgs<ulong> e)
        {
            // Tests the raw value zero, which is GlobalComponents.
            if ((ulong) VisibleComponents == 0)
            {
                LocalPositionProperty.Visible = false;
                LocalRotationProperty.Visible = false;
                LocalScaleProperty.Visible = false;

                GlobalPositionProperty.Visible = true;
                GlobalRotationProperty.Visible = true;
                GlobalScaleProperty.Visible = true;

                MatrixProperty.Visible = false;
                InverseMatrixProperty.Visible = false;
            }
            else if (VisibleComponents == Components.LocalComponents)
            {
                LocalPositionProperty.Visible = true;
                LocalRotationProperty.Visible = true;
                LocalScaleProperty.Visible = true;

                GlobalPositionProperty.Visible = false;
                GlobalRotationProperty.Visible = false;
                GlobalScaleProperty.Visible = false;

                MatrixProperty.Visible = false;
                InverseMatrixProperty.Visible = false;
            }
            else if (VisibleComponents == Components.Matrix)
            {
                LocalPositionProperty.Visible = false;
                LocalRotationProperty.Visible = false;
                LocalScaleProperty.Visible = false;

                GlobalPositionProperty.Visible = false;
                GlobalRotationProperty.Visible = false;
                GlobalScaleProperty.Visible = false;

                MatrixProperty.Visible = true;
                InverseMatrixProperty.Visible = false;
            }
            else if (VisibleComponents == Components.InverseMatrix)
            {
                LocalPositionProperty.Visible = false;
                LocalRotationProperty.Visible = false;
                LocalScaleProperty.Visible = false;

                GlobalPositionProperty.Visible = false;
                GlobalRotationProperty.Visible = false;
                GlobalScaleProperty.Visible = false;

                MatrixProperty.Visible = false;
                InverseMatrixProperty.Visible = true;
            }
        }

        private void HandleLocalPositionChanged(object sender, ValueChangedArgs<Real3> e)
        {
            // Each local handler passes its new value along with the other two current local
            // values; the global handlers below do the same with the global values.
            UpdateGlobal(LocalScale, LocalRotation, e.CurrentValue);
        }

        private void HandleLocalRotationChanged(object sender, ValueChangedArgs<Quaternion> e)
        {
            UpdateGlobal(LocalScale, e.CurrentValue, LocalPosition);
        }

        private void HandleLocalScaleChanged(object sender, ValueChangedArgs<Real3> e)
        {
            UpdateGlobal(e.CurrentValue, LocalRotation, LocalPosition);
        }

        private void HandleGlobalPositionChanged(object sender, ValueChangedArgs<Real3> e)
        {
            UpdateLocal(GlobalScale, GlobalRotation, e.CurrentValue);
        }

        private void HandleGlobalRotationChanged(object sender, ValueChangedArgs<Quaternion> e)
        {
            UpdateLocal(GlobalScale, e.CurrentValue, GlobalPosition);
        }

        private void HandleGlobalScaleChanged(object sender, ValueChangedArgs<Real3> e)
        {
            UpdateLocal(e.CurrentValue, GlobalRotation, GlobalPosition);
        }

        // Persistence
        [EntityConstructionAttribute]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // Builds an instance, keeping the stored id, only when the requested type is exactly
            // LayoutTransform; any other type yields null.
            entity = context.EntityType == typeof(LayoutTransform) ? new LayoutTransform(context.EntityId) : null;
        }

        [EntityDeserializationAttribute]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            if (entity is LayoutTransform instance)
            {
                // Restores the same seven properties that Serialize writes, in the same order.
                // VisibleComponents and both matrices are not stored, so they come back as
                // constructor defaults until OnInitialize rebuilds the matrices.
                context.Deserialize(instance.ElementProperty);
                context.Deserialize(instance.LocalPositionProperty);
                context.Deserialize(instance.LocalRotationProperty);
                context.Deserialize(instance.LocalScaleProperty);
                context.Deserialize(instance.GlobalPositionProperty);
                context.Deserialize(instance.GlobalRotationProperty);
                context.Deserialize(instance.GlobalScaleProperty);
            }
        }

        [EntityInitializationAttribute]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            if (entity is LayoutTransform instance)
            {
                // Initialization takes no dependencies, so an empty list is passed.
                var dependencies = new EntityList();

                instance.Initialize(dependencies);
            }
        }

        [EntitySerializationAttribute]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            if (entity is LayoutTransform instance)
            {
                // This list and its order must stay in step with Deserialize.
                context.Serialize(instance.ElementProperty);
                context.Serialize(instance.LocalPositionProperty);
                context.Serialize(instance.LocalRotationProperty);
                context.Serialize(instance.LocalScaleProperty);
                context.Serialize(instance.GlobalPositionProperty);
                context.Serialize(instance.GlobalRotationProperty);
                context.Serialize(instance.GlobalScaleProperty);
            }
        }

        // Construction
        public LayoutTransform(LayoutElement element)
            : this(UniqueId.CreateFromPRNG())
        {
            // Null is rejected because the update methods dereference Element. This constructor
            // does not initialize the instance, so no change handlers are attached yet.
            Element = element ?? throw new ArgumentNullException(nameof(element));
        }

        /// <summary>
        /// Builds every property with its default: zero positions, identity rotations, unit scales
        /// and identity matrices. Only the global group is visible, to match GlobalComponents.
        /// Element is left unset here.
        /// </summary>
        public LayoutTransform(UniqueId id)
            : base(id)
        {
            Sync = new object();

            var element_property = new PropertyEntity
            {
                Caption = Format.Caption(nameof(Element)),

                Type = typeof(LayoutElement)
            };

            ElementProperty = element_property;

            AddFeature(element_property);

            // Defaults to GlobalComponents, stored as its ulong value to match the enumeration
            // property's type.
            var visible_components_property = 
                new PropertyEnumeration
            {
                Caption = Format.Caption(nameof(VisibleComponents)),

                Type = typeof(Components),

                Value = (ulong) Components.GlobalComponents
            };

            VisibleComponentsProperty = visible_components_property;
            
            AddFeature(visible_components_property);

            var local_position_property = new PropertyReal3
            {
                Caption = Format.Caption(nameof(LocalPosition)),
                Value = Real3.Zero,
                Visible = false
            };

            LocalPositionProperty = local_position_property;

            AddFeature(local_position_property);

            var local_rotation_property = new PropertyQuaternion
            {
                Caption = Format.Caption(nameof(LocalRotation)),
                Value = Quaternion.Identity,
                Visible = false
            };

            LocalRotationProperty = local_rotation_property;

            AddFeature(local_rotation_property);

            var local_scale_property = new PropertyReal3
            {
                Caption = Format.Caption(nameof(LocalScale)),
                Value = Real3.One,
                Visible = false
            };

            LocalScaleProperty = local_scale_property;

            AddFeature(local_scale_property);

            var global_position_property = new PropertyReal3
            {
                Caption = Format.Caption(nameof(GlobalPosition)),
                Value = Real3.Zero,
                Visible = true
            };

            GlobalPositionProperty = global_position_property;

            AddFeature(global_position_property);

            var global_rotation_property = new PropertyQuaternion
            {
                Caption = Format.Caption(nameof(GlobalRotation)),
                Value = Quaternion.Identity,
                Visible = true
            };

            GlobalRotationProperty = global_rotation_property;

            AddFeature(global_rotation_property);

            var global_scale_property = new PropertyReal3
            {
                Caption = Format.Caption(nameof(GlobalScale)),
                Value = Real3.One,
                Visible = true
            };

            GlobalScaleProperty = global_scale_property;

            AddFeature(global_scale_property);

            var matrix_property = new PropertyReal4x4
            {
                Caption = Format.Caption(nameof(Matrix)),
                Value = Real4x4.Identity,
                Visible = false
            };

            MatrixProperty = matrix_property;

            AddFeature(matrix_property);

            var inverse_matrix_property = new PropertyReal4x4
            {
                Caption = Format.Caption(nameof(InverseMatrix)),
                Value = Real4x4.Identity,
                Visible = false
            };

            InverseMatrixProperty = inverse_matrix_property;

            AddFeature(inverse_matrix_property);
        }
    }
}
