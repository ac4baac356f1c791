using System;
using System.Collections.Generic;
using System.Collections;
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
    /// <summary>Performs the geometrical subtraction operation on operands.</summary>
    /// <remarks>
    /// <para>This type implements <see cref="IEntity"/> and represents a model operation entity that can be
    /// serialized and deserialized to and from the project file.</para>
    /// </remarks>
    public sealed class Subtraction : Operation
    {
        public SubtractionBuilder Builder
        {
            get { return BuilderProperty.Value as SubtractionBuilder; }
            set { BuilderProperty.Value = value; }
        }

        /// <summary>
        /// Always yields exactly two entries, minuend first; either one can be null when it has not
        /// been chosen yet.
        /// </summary>
        public override IEnumerable<Model> Operands => new [] {Minuend, Subtrahend};
        public Model Minuend
        {
            get { return MinuendProperty.Value as Model; }
            set { MinuendProperty.Value = value; }
        }

        public Model Subtrahend
        {
            get { return SubtrahendProperty.Value as Model; }
            set { SubtrahendProperty.Value = value; }
        }

        /// <summary>
        /// The selector is null until the operation is initialized, and the selection coroutines do
        /// nothing until then.
        /// </summary>
        ModelSelector Selector { get; set; }

        public IPropertyEntity MinuendProperty { get; }
        public IPropertyEntity SubtrahendProperty { get; }

        public ICommand SelectMinuendCommand { get; }
        public ICommand SelectSubtrahendCommand { get; }

        public void SelectMinuend()
        {
            Coroutine.Run(SelectMinuendCoroutine, nameof(SelectMinuendCoroutine));
        }

        public void SelectSubtrahend()
        {
            Coroutine.Run(SelectSubtrahendCoroutine, nameof(SelectSubtrahendCoroutine));
        }

        public override void RemoveOperand(Model model)
        {
            // Both checks run independently, so a model used as both minuend and subtrahend is
            // cleared from both.
            if (Minuend == model)
                Minuend = null;
            if (Subtrahend == model)
                Subtrahend = null;
        }

        public void CopyFrom(Subtraction source)
        {
            if (source == null)
                throw new ArgumentNullException("The source reference cannot be null.");

            source.CopyTo(this);
        }

        public void CopyTo(Subtraction target)
        {
            if (target == null)
                throw new ArgumentNullException("The target reference cannot be null.");

            base.CopyTo(target);

            target.Minuend = Minuend;
            target.Subtrahend = Subtrahend;
        }

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            // Unlike the list operations, this selector is built with false and holds only this
            // operation.
            Selector = new ModelSelector(new[] { this }, false);
        }

        protected override void OnDestroy()
        {
            Minuend = null;
            Subtrahend = null;

            base.OnDestroy();
        }

        protected override void UpdateBuilder()
        {
            base.UpdateBuilder();

            // Both operands have to be set at this point, because their data is read without a
            // null check.
            Builder.Minuend = Minuend.Data;
            Builder.Subtrahend = Subtrahend.Data;
        }

        IEnumerator SelectMinuendCoroutine(ICoroutineExecution execution)
        {
            if (Selector != null)
            {
                // Execution resumes once the selection has completed, and the first selected
                // entity becomes the minuend; a non-model selection assigns null, a cancelled
                // (empty) one keeps the minuend.
                yield return Selector.Begin();

                if (Selector.Entities.FirstOrDefault() is IEntity selectedEntity)
                    Minuend = selectedEntity as Model;
            }
        }

        IEnumerator SelectSubtrahendCoroutine(ICoroutineExecution execution)
        {
            if (Selector != null)
            {
                yield return Selector.Begin();

                // Only the first selected entity is used; a selection that is not a model sets the
                // subtrahend to null, a cancelled (empty) one keeps it.
                if (Selector.Entities.FirstOrDefault() is IEntity selectedEntity)
                    Subtrahend = selectedEntity as Model;
            }
        }

        /// <summary>
        /// Operand subtraction entity construction method.
        /// </summary>
        /// <param name="context">The entity construction context.</param>
        /// <param name="entity">When this method returns, contains the newly constructed entity or a null
        /// reference if the entity cannot be constructed.</param>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            var builder = Application.Instance.ModelingKernel.CreateOperationSubtractionBuilder();

            entity = context.EntityType == typeof(Subtraction) ?
                new Subtraction(context.EntityId, builder) : null;
        }

        /// <summary>
        /// Operand subtraction entity deserialization method.
        /// </summary>
        /// <param name="context">The entity deserialization context.</param>
        /// <param name="entity">The entity instance to be deserialized from the project file.</param>
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // ReSharper disable once PossibleNullReferenceException
            var operation = entity as Subtraction;
            if (operation != null)
            {
                // Files older than build 2602 store each base property individually; return skips
                // the newer layout.
                if (context.Manifest.Version.Build < 2602)
                {
                    context.Deserialize(operation.DataProperty);
                    context.Deserialize(operation.PositionProperty);
                    context.Deserialize(operation.RotationProperty);
                    context.Deserialize(operation.ScaleProperty);

                    context.Deserialize(operation.MinuendProperty);
                    context.Deserialize(operation.SubtrahendProperty);

                    return;
                }

                Operation.Deserialize(context, operation);

                // The minuend is read before the subtrahend, which is the order Serialize writes
                // them in.
                context.Deserialize(operation.MinuendProperty);
                context.Deserialize(operation.SubtrahendProperty);
            }
        }

        /// <summary>
        /// Operand subtraction entity initialization method.
        /// </summary>
        /// <param name="context">The entity initialization context.</param>
        /// <param name="entity">The entity instance to be initialized.</param>
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            // ReSharper disable once PossibleNullReferenceException
            var operation = entity as Subtraction;
            if (operation != null)
            {
                context.Environment.TryFind(out ProjectWorkspace workspace);

                // When no workspace is found the dependency list holds a null entry.
                operation.Initialize(new EntityList {workspace});

                IModelConverter converter = Application.Instance.ModelingKernel.CreateModelConverter();
                converter.Shape = operation.Data.Shape;
                converter.Mesh = operation.Data.Mesh;
                // The mesh is rebuilt from the loaded shape, and the wait keeps loading
                // synchronous.
                ITask task = converter.ShapeToMesh();
                task.Execute();
                task.Await();
            }
        }

        /// <summary>
        /// Operand subtraction entity serialization method.
        /// </summary>
        /// <param name="context">The entity serialization context.</param>
        /// <param name="entity">The entity instance to be serialized to the project file.</param>
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            // ReSharper disable once PossibleNullReferenceException
            var operation = entity as Subtraction;
            if (operation != null)
            {
                Operation.Serialize(context, operation);

                context.Serialize(operation.MinuendProperty);
                context.Serialize(operation.SubtrahendProperty);
            }
        }

        /// <summary>
        /// Creates a new subtraction operation.
        /// </summary>
        /// <param name="data">The project data.</param>
        /// <param name="workspace">The project workspace.</param>
        /// <returns>The created subtraction operation.</returns>
        public static Subtraction Create(ProjectData data, ProjectWorkspace workspace)
        {
            var subtraction = new Subtraction(
                Application.Instance.ModelingKernel.CreateOperationSubtractionBuilder())
            { Name = string.Format("{0} {1}", "Subtraction", ++data.OperationSubtractionCount) };

            subtraction.Initialize(new EntityList { workspace });

            data.AddModel(subtraction);

            return subtraction;
        }

        Subtraction(SubtractionBuilder builder)
            : this(UniqueId.CreateFromPRNG(), builder) {}

        Subtraction(UniqueId id, SubtractionBuilder builder)
            : base(id, builder)
        {
            IFeature hook;

            AddFeature(hook = MinuendProperty = new PropertyEntity {Caption = Format.Caption("Minuend")});
            AddFeature(hook = SubtrahendProperty = new PropertyEntity {Caption = Format.Caption("Subtrahend")});
               
            // The commands start the interactive selection coroutines for each operand.
            AddFeature(hook = SelectMinuendCommand = new Command {Caption = Format.Caption("SelectMinuend"),
                Action = SelectMinuend});
            AddFeature(hook = SelectSubtrahendCommand = new Command {Caption = Format.Caption("SelectSubtrahend"),
                Action = SelectSubtrahend});
        }

        public static InteractiveIcon Icon { get; } = new RenderIcon("ModelingOperationSubtraction");
    }
}
