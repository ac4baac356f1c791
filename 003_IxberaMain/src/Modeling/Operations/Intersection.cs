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
    /// <summary>Performs the geometrical intersection operation on operands.</summary>
    /// <remarks>
    /// <para>This type implements <see cref="IEntity"/> and represents a model operation entity that can be
    /// serialized and deserialized to and from the project file.</para>
    /// </remarks>
    public sealed class Intersection : Operation
    {
        /// <summary>
        /// The builder is stored in the generic builder property, so this cast yields null if a
        /// builder of another kind was assigned there.
        /// </summary>
        public IntersectionBuilder Builder
        {
            get { return BuilderProperty.Value as IntersectionBuilder; }
            set { BuilderProperty.Value = value; }
        }

        /// <summary>
        /// Only the entries of the operand list that are models count as operands; other entities
        /// in the list are skipped.
        /// </summary>
        public override IEnumerable<Model> Operands => OperandsList.Filter<Model>();

        public EntityList OperandsList { get; }
        public EntityListView OperandsView { get; }

        /// <summary>
        /// Copying runs in one direction only, so CopyFrom just delegates to the source's CopyTo.
        /// </summary>
        public void CopyFrom(Intersection source)
        {
            if (source == null)
                throw new ArgumentNullException("The source reference cannot be null.");

            source.CopyTo(this);
        }

        public void CopyTo(Intersection target)
        {
            if (target == null)
                throw new ArgumentNullException("The target reference cannot be null.");

            // Base state is copied before the operands, and operands are appended to the target
            // list without clearing it, so copying into a non-empty target keeps its existing
            // operands.
            base.CopyTo(target);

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

            // The selector is given the current operands plus this operation itself, so it must be
            // built after base initialization and after the list has been filled.
            OperandsView.Selector = new ModelSelector(OperandsList.OfType<Model>().Concat(new[] {this}), true);
        }

        protected override void OnDestroy()
        {
            // The operands are released before base destruction so no references to other models
            // outlive this operation.
            OperandsList.Clear();

            base.OnDestroy();
        }

        protected override void UpdateBuilder()
        {
            base.UpdateBuilder();

            // The builder list is rebuilt from scratch on every update so that removed operands do
            // not linger in it.
            Builder.OperandsList.Clear();
            foreach (Model model in Operands)
                Builder.OperandsList.Add(model.Data);
        }

        /// <summary>
        /// Operand intersection entity construction method.
        /// </summary>
        /// <param name="context">The entity construction context.</param>
        /// <param name="entity">When this method returns, contains the newly constructed entity or a null
        /// reference if the entity cannot be constructed.</param>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // A builder is created even when the requested type does not match; in that case it is
            // discarded and null is returned.
            var builder = Application.Instance.ModelingKernel.CreateOperationIntersectionBuilder();

            entity = context.EntityType == typeof(Intersection) ?
                new Intersection(context.EntityId, builder) : null;
        }

        /// <summary>
        /// Operand intersection entity deserialization method.
        /// </summary>
        /// <param name="context">The entity deserialization context.</param>
        /// <param name="entity">The entity instance to be deserialized from the project file.</param>
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // ReSharper disable once PossibleNullReferenceException
            var operation = entity as Intersection;
            if (operation != null)
            {
                // Projects saved before build 2602 store the transform and data properties one by
                // one instead of through the shared operation format, and returning early keeps
                // the newer path from reading them a second time.
                if (context.Manifest.Version.Build < 2602)
                {
                    context.Deserialize(operation.DataProperty);
                    context.Deserialize(operation.PositionProperty);
                    context.Deserialize(operation.RotationProperty);
                    context.Deserialize(operation.ScaleProperty);
                    
                    context.Deserialize(operation.OperandsList);

                    return;
                }

                // The base operation fields are read before the operands, matching the order used
                // in Serialize.
                Operation.Deserialize(context, operation);

                context.Deserialize(operation.OperandsList);
            }
        }

        /// <summary>
        /// Operand intersection entity initialization method.
        /// </summary>
        /// <param name="context">The entity initialization context.</param>
        /// <param name="entity">The entity instance to be initialized.</param>
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            // ReSharper disable once PossibleNullReferenceException
            var operation = entity as Intersection;
            if (operation != null)
            {
                // When no workspace is found the dependency list holds a null entry.
                context.Environment.TryFind(out ProjectWorkspace workspace);

                operation.Initialize(new EntityList {workspace});

                IModelConverter converter = Application.Instance.ModelingKernel.CreateModelConverter();
                converter.Shape = operation.Data.Shape;
                converter.Mesh = operation.Data.Mesh;
                // The mesh is regenerated from the loaded shape synchronously, so initialization
                // blocks until the conversion task has finished.
                ITask task = converter.ShapeToMesh();
                task.Execute();
                task.Await();
            }
        }

        /// <summary>
        /// Operand intersection entity serialization method.
        /// </summary>
        /// <param name="context">The entity serialization context.</param>
        /// <param name="entity">The entity instance to be serialized to the project file.</param>
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            // ReSharper disable once PossibleNullReferenceException
            var operation = entity as Intersection;
            if (operation != null)
            {
                // The write order here has to match the read order in the post-2602 branch of
                // Deserialize.
                Operation.Serialize(context, operation);

                context.Serialize(operation.OperandsList);
            }
        }

        /// <summary>
        /// Creates a new intersection operation.
        /// </summary>
        /// <param name="data">The project data.</param>
        /// <param name="workspace">The project workspace.</param>
        /// <returns>The created intersection operation.</returns>
        public static Intersection Create(ProjectData data, ProjectWorkspace workspace)
        {
            var intersection = new Intersection(
                Application.Instance.ModelingKernel.CreateOperationIntersectionBuilder())
            { Name = string.Format("{0} {1}", "Intersection", ++data.OperationIntersectionCount) };

            intersection.Initialize(new EntityList {workspace});

            // The operation is initialized before being added to the project data.
            data.AddModel(intersection);

            return intersection;
        }

        /// <summary>
        /// New operations get a freshly generated id, whereas loaded ones keep the id stored in the
        /// file.
        /// </summary>
        Intersection(IntersectionBuilder builder)
            : this(UniqueId.CreateFromPRNG(), builder) {}

        Intersection(UniqueId id, IntersectionBuilder builder)
            : base(id, builder)
        {
            IFeature hook;

            // The list is named "Operands"; only its view is added as a feature.
            OperandsList = new EntityList {Name = "Operands"};
            AddFeature(OperandsView = new EntityListView(OperandsList) { Caption = Format.Caption("Operands") });
        }

        public static InteractiveIcon Icon { get; } = new RenderIcon("ModelingOperationIntersection");
    }
}
