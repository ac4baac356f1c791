using System;
using System.Collections.Generic;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Cascade;
using Ixbera.Main.Design;

namespace Ixbera.Main.Modeling.Operations
{
    /// <summary>Performs the geometrical union operation on operands.</summary>
    /// <remarks>
    /// <para>This type implements <see cref="IEntity"/> and represents a model operation entity that can be
    /// serialized and deserialized to and from the project file.</para>
    /// </remarks>
    public sealed class Union : Operation
    {
        public UnionBuilder Builder
        {
            get { return BuilderProperty.Value as UnionBuilder; }
            set { BuilderProperty.Value = value; }
        }

        /// <summary>
        /// Entities in the list that are not models are ignored.
        /// </summary>
        public override IEnumerable<Model> Operands => OperandsList.Filter<Model>();

        public EntityList OperandsList { get; }
        public EntityListView OperandsView { get; }

        public void CopyFrom(Union source)
        {
            if (source == null)
                throw new ArgumentNullException("The source reference cannot be null.");

            source.CopyTo(this);
        }

        public void CopyTo(Union target)
        {
            if (target == null)
                throw new ArgumentNullException("The target reference cannot be null.");

            base.CopyTo(target);

            // Operands are appended to the target without clearing it first, so the target's
            // existing operands are kept.
            foreach (IEntity operand in OperandsList)
                target.OperandsList.Add(operand);
        }

        public override void RemoveOperand(Model model)
        {
            OperandsList.Remove(model);
        }

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            // The selector covers the current operands and this operation, so the list must be
            // filled before initialization.
            OperandsView.Selector = new ModelSelector(OperandsList.OfType<Model>().Concat(new[] {this}), true);
        }

        protected override void OnDestroy()
        {
            OperandsList.Clear();

            base.OnDestroy();
        }

        protected override void UpdateBuilder()
        {
            base.UpdateBuilder();

            // The list is cleared before refilling so the builder mirrors the current operands
            // exactly.
            Builder.OperandsList.Clear();
            foreach (Model model in Operands)
                Builder.OperandsList.Add(model.Data);
        }

        /// <summary>
        /// Operand union entity construction method.
        /// </summary>
        /// <param name="context">The entity construction context.</param>
        /// <param name="entity">When this method returns, contains the newly constructed entity or a null
        /// reference if the entity cannot be constructed.</param>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            var builder = Application.Instance.ModelingKernel.CreateOperationUnionBuilder();

            entity = context.EntityType == typeof(Union) ?
                new Union(context.EntityId, builder) : null;
        }

        /// <summary>
        /// Operand union entity deserialization method.
        /// </summary>
        /// <param name="context">The entity deserialization context.</param>
        /// <param name="entity">The entity instance to be deserialized from the project file.</param>
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // ReSharper disable once PossibleNullReferenceException
            var operation = entity as Union;
            if (operation != null)
            {
                // Files older than build 2602 use the per-property layout, and the early return
                // prevents a second read.
                if (context.Manifest.Version.Build < 2602)
                {
                    context.Deserialize(operation.DataProperty);
                    context.Deserialize(operation.PositionProperty);
                    context.Deserialize(operation.RotationProperty);
                    context.Deserialize(operation.ScaleProperty);

                    context.Deserialize(operation.OperandsList);

                    return;
                }

                // This read order must mirror Serialize: base operation first, then operands.
                Operation.Deserialize(context, operation);

                context.Deserialize(operation.OperandsList);
            }
        }

        /// <summary>
        /// Operand union entity initialization method.
        /// </summary>
        /// <param name="context">The entity initialization context.</param>
        /// <param name="entity">The entity instance to be initialized.</param>
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            // ReSharper disable once PossibleNullReferenceException
            var operation = entity as Union;
            if (operation != null)
            {
                // When no workspace is found the dependency list holds a null entry.
                context.Environment.TryFind(out ProjectWorkspace workspace);

                operation.Initialize(new EntityList {workspace});

                IModelConverter converter = Application.Instance.ModelingKernel.CreateModelConverter();
                converter.Shape = operation.Data.Shape;
                converter.Mesh = operation.Data.Mesh;
                // Loading blocks until the mesh has been regenerated from the stored shape.
                ITask task = converter.ShapeToMesh();
                task.Execute();
                task.Await();
            }
        }

        /// <summary>
        /// Operand union entity serialization method.
        /// </summary>
        /// <param name="context">The entity serialization context.</param>
        /// <param name="entity">The entity instance to be serialized to the project file.</param>
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            // ReSharper disable once PossibleNullReferenceException
            var operation = entity as Union;
            if (operation != null)
            {
                Operation.Serialize(context, operation);

                context.Serialize(operation.OperandsList);
            }
        }

        /// <summary>
        /// Creates a new union operation.
        /// </summary>
        /// <param name="data">The project data.</param>
        /// <param name="workspace">The project workspace.</param>
        /// <returns>The created union operation.</returns>
        public static Union Create(ProjectData data, ProjectWorkspace workspace)
        {
            var union = new Union(Application.Instance.ModelingKernel.CreateOperationUnionBuilder())
            { Name = string.Format("{0} {1}", "Union", ++data.OperationUnionCount) };

            union.Initialize(new EntityList {workspace});

            data.AddModel(union);

            return union;
        }

        /// <summary>
        /// New unions get a fresh generated id; loaded ones keep theirs.
        /// </summary>
        Union(UnionBuilder builder)
            : this(UniqueId.CreateFromPRNG(), builder) {}

        Union(UniqueId id, UnionBuilder builder)
            : base(id, builder)
        {
            IFeature hook;

            OperandsList = new EntityList {Name = "Operands"};
            AddFeature(OperandsView = new EntityListView(OperandsList) { Caption = Format.Caption("Operands") });
        }

        public static InteractiveIcon Icon { get; } = new RenderIcon("ModelingOperationUnion");
    }
}
