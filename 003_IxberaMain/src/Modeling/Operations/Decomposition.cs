/*
 * Defines two modeling operations that keep their operands as entity features and hand them to a
 * kernel builder: Decomposition takes one compound model and a natural index, and Difference takes
 * a list of operand models. The persistence layer finds each type's static hooks by their
 * attributes, for construction, deserialization, initialization and serialization. The public
 * Create(ProjectData, ProjectWorkspace) builds a new operation, names it from a per-project
 * counter, initializes it and adds it to the project. After initialization, operands can be picked
 * through a ModelSelector, and UpdateBuilder copies the current operands' data into the builder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Async;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Cascade;
using Ixbera.Main.Design;

namespace Ixbera.Main.Modeling.Operations
{
    public sealed class Decomposition : Operation
    {
        #region StaticMembers

        /// <summary>
        /// Construction hook: it always creates a kernel builder, but yields a Decomposition only
        /// when the requested type is exactly Decomposition, and a null entity otherwise.
        /// </summary>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            DecompositionBuilder builder = Application.Instance.ModelingKernel.CreateOperationDecompositionBuilder();
            entity = context.EntityType == typeof(Decomposition) ? new Decomposition(context.EntityId, builder) : null;
        }

        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            Decomposition model;
            // Entities of any other type are ignored without error.
            if ((model = entity as Decomposition) != null)
            {
                // Before 2602 build, deserialize features only instead of the whole model.
                 if (context.Manifest.Version.Build < 2602)
                {
                    context.Deserialize(model.DataProperty);
                    context.Deserialize(model.PositionProperty);
                    context.Deserialize(model.RotationProperty);
                    context.Deserialize(model.ScaleProperty);
                    context.Deserialize(model.CompoundProperty);
                    context.Deserialize(model.IndexProperty);
                }
                else
                {
                    // Newer builds read the base operation state through Operation.Deserialize,
                    // then the compound and the index, in the same order that Serialize writes
                    // them.
                    Operation.Deserialize(context, model);
                    context.Deserialize(model.CompoundProperty);
                    context.Deserialize(model.IndexProperty);
                }
            }
        }

        /// <summary>
        /// Initialization hook: it initializes the model with the workspace found in the
        /// environment as its only dependency, then rebuilds the mesh from the stored shape.
        /// </summary>
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            Decomposition model;
            if ((model = entity as Decomposition) != null)
            {
                ProjectWorkspace workspace;
                context.Environment.TryFind(out workspace);
                model.Initialize(new EntityList { workspace });

                IModelConverter converter = Application.Instance.ModelingKernel.CreateModelConverter();
                converter.Shape = model.Data.Shape;
                converter.Mesh = model.Data.Mesh;
                
                ITask task = converter.ShapeToMesh();
                // The conversion task is executed and then awaited, so the mesh is filled before
                // the hook returns.
                task.Execute();
                task.Await();
            }
        }

        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            Decomposition model;
            if ((model = entity as Decomposition) != null)
            {
                // The write order here (base, then compound, then index) must stay the same as the
                // read order in Deserialize.
                Operation.Serialize(context, model);
                context.Serialize(model.CompoundProperty);
                context.Serialize(model.IndexProperty);
            }
        }

        /// <summary>
        /// Builds a fresh operation with a new id, names and initializes it, and adds it to the
        /// project data only after initialization.
        /// </summary>
        public static Decomposition Create(ProjectData data, ProjectWorkspace workspace)
        {
            DecompositionBuilder builder = Application.Instance.ModelingKernel.CreateOperationDecompositionBuilder();
            
            Decomposition model = new Decomposition(builder);
            // The counter is pre-incremented and written back: with OperationDecompositionCount at
            // 3, the name is "Decomposition 4" and the counter becomes 4.
            model.Name = String.Format(CultureInfo.InvariantCulture, "{0} {1}", new Object[] { "Decomposition", ++data.OperationDecompositionCount });
            model.Initialize(new EntityList { workspace });
            
            data.AddModel(model);

            return model;
        }

        public static InteractiveIcon Icon { get; } = new RenderIcon("ModelingOperationDecomposition");
        
        #endregion

        #region InstanceMembers

        public DecompositionBuilder Builder
        {
            get { return BuilderProperty.Value as DecompositionBuilder; }
            set { BuilderProperty.Value = value; }
        }

        /// <summary>
        /// Always holds exactly one element, which is null when no compound has been chosen.
        /// </summary>
        public override IEnumerable<Model> Operands
        {
            get
            {
                return new[] { this.Compound };
            }
        }

        public Model Compound
        {
            get { return CompoundProperty.Value as Model; }
            set { CompoundProperty.Value = value; }
        }

        public ulong Index
        {
            get { return IndexProperty.Value; }
            set { IndexProperty.Value = value; }
        }

        /// <summary>
        /// Used for newly created models; the id-taking constructor below is the one the
        /// construction hook uses for loaded entities.
        /// </summary>
        private Decomposition(DecompositionBuilder builder)
            : this(UniqueId.CreateFromPRNG(), builder)
        {
        }

        /// <summary>
        /// Registers the compound property, the command that starts selection and the index
        /// property (starting at 0) as features of the operation.
        /// </summary>
        private Decomposition(UniqueId id, DecompositionBuilder builder)
            : base(id, builder)
        {
            CompoundProperty = new PropertyEntity { Caption = Base.Text.Format.Caption("Compound") };
            AddFeature(CompoundProperty);

            SelectCompoundCommand = new Base.Binding.Command { Caption = Base.Text.Format.Caption("SelectCompound"), Action = SelectCompound };
            AddFeature(SelectCompoundCommand);

            IndexProperty = new PropertyNatural { Caption = Base.Text.Format.Caption("Index"), Value = 0 };
            AddFeature(IndexProperty);
        }

        /// <summary>
        /// Stays null until OnInitialize runs; SelectCompoundCoroutine checks for this and does
        /// nothing before then.
        /// </summary>
        private ModelSelector Selector { get; set; }

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            // multi: false is passed here, while the operand list passes multi: true with its own
            // operands.
            this.Selector = new ModelSelector(new[] { this }, multi: false);
        }

        /// <summary>
        /// The compound reference is cleared before the base teardown runs.
        /// </summary>
        protected override void OnDestroy()
        {
            Compound = null;

            base.OnDestroy();
        }
        
        public IPropertyEntity CompoundProperty { get; }

        /// <summary>
        /// Starts the selection as a named coroutine, so the compound is only set after the user
        /// finishes selecting and not when this method returns.
        /// </summary>
        public void SelectCompound()
        {
            Coroutine.Run(new CoroutineFunction(SelectCompoundCoroutine), "SelectCompoundCoroutine");
        }

        public ICommand SelectCompoundCommand { get; }

        public IPropertyNatural IndexProperty { get; }

        /// <summary>
        /// Delegates to source.CopyTo, so both copy directions share one code path.
        /// </summary>
        public void CopyFrom(Decomposition source)
        {
            if (source is null) throw new ArgumentNullException("The source reference cannot be null.");

            source.CopyTo(this);
        }

        public void CopyTo(Decomposition target)
        {
            if (target is null) throw new ArgumentNullException("The target reference cannot be null.");

            // Copies the base operation state first, then assigns the same compound Model
            // reference and the same index to the target.
            base.CopyTo(target);
            target.Compound = this.Compound;
            target.Index = this.Index;
        }

        /// <summary>
        /// Clears the compound only when the given model is the current compound; any other model
        /// leaves the operation unchanged.
        /// </summary>
        public override void RemoveOperand(Model model)
        {
            if (this.Compound == model)
            {
                this.Compound = null;
            }
        }

        /// <summary>
        /// Requires Compound to be set, because its Data is read directly; the index is passed on
        /// unchanged.
        /// </summary>
        protected override void UpdateBuilder()
        {
            base.UpdateBuilder();

            Builder.Compound = this.Compound.Data;
            Builder.Index = this.Index;
        }

        private IEnumerator SelectCompoundCoroutine(ICoroutineExecution execution)
        {
            if (this.Selector != null)
            {
                // Waits until the selector's interaction finishes before the selection is read.
                yield return this.Selector.Begin();

                // A cancelled selection is empty and keeps the compound; an entity that is not a
                // Model sets the compound to null.
                if (this.Selector.Entities.FirstOrDefault() is IEntity entity)
                    this.Compound = entity as Model;
            }
        }

        #endregion
    }

    public sealed class Difference : Operation
    {
        #region StaticMembers

        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // Same construction pattern as for Decomposition: yields null unless the requested
            // type is exactly Difference.
            DifferenceBuilder builder = Application.Instance.ModelingKernel.CreateOperationDifferenceBuilder();
            entity = context.EntityType == typeof(Difference) ? new Difference(context.EntityId, builder) : null;
        }

        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            Difference model;
            if ((model = entity as Difference) != null)
            {
                // Before 2602 build, deserialize features only instead of the whole model.
                 if (context.Manifest.Version.Build < 2602)
                {
                    context.Deserialize(model.DataProperty);
                    context.Deserialize(model.PositionProperty);
                    context.Deserialize(model.RotationProperty);
                    context.Deserialize(model.ScaleProperty);
                    context.Deserialize(model.OperandsList);
                }
                else
                {
                    Operation.Deserialize(context, model);
                    // The operand list is read after the base state, matching the write order in
                    // Serialize.
                    context.Deserialize(model.OperandsList);
                }
            }
        }

        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            Difference model;
            if ((model = entity as Difference) != null)
            {
                ProjectWorkspace workspace;
                context.Environment.TryFind(out workspace);
                model.Initialize(new EntityList { workspace });

                IModelConverter converter = Application.Instance.ModelingKernel.CreateModelConverter();
                converter.Shape = model.Data.Shape;
                converter.Mesh = model.Data.Mesh;
                
                ITask task = converter.ShapeToMesh();
                task.Execute();
                task.Await();
            }
        }

        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            Difference model;
            if ((model = entity as Difference) != null)
            {
                Operation.Serialize(context, model);
                context.Serialize(model.OperandsList);
            }
        }

        public static Difference Create(ProjectData data, ProjectWorkspace workspace)
        {
            DifferenceBuilder builder = Application.Instance.ModelingKernel.CreateOperationDifferenceBuilder();

            Difference model = new Difference(builder);
            // As with Decomposition, the counter is pre-incremented, so a count of 0 gives
            // "Difference 1".
            model.Name = String.Format(CultureInfo.InvariantCulture, "{0} {1}", new Object[] { "Difference", ++data.OperationDifferenceCount });
            model.Initialize(new EntityList { workspace });

            data.AddModel(model);

            return model;
        }

        public static InteractiveIcon Icon { get; } = new RenderIcon("ModelingOperationDifference");
        
        #endregion

        #region InstanceMembers

        public DifferenceBuilder Builder
        {
            get { return BuilderProperty.Value as DifferenceBuilder; }
            set { BuilderProperty.Value = value; }
        }

        public override IEnumerable<Model> Operands
        {
            // Only entries that are Models are returned, so other entities in the list are
            // skipped.
            get { return OperandsList.Filter<Model>(); }
        }

        private Difference(DifferenceBuilder builder)
            : this(UniqueId.CreateFromPRNG(), builder)
        {
        }

        private Difference(UniqueId id, DifferenceBuilder builder)
            : base(id, builder)
        {
            // The list holds the operands and is what gets serialized; the view that wraps it is
            // the feature registered for display.
            this.OperandsList = new EntityList();
            this.OperandsView = new EntityListView(this.OperandsList) { Caption = Base.Text.Format.Caption("Operands") };
            AddFeature(this.OperandsView);
        }

        public EntityList OperandsList { get; }
        
        public EntityListView OperandsView { get; }

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            // The selector's entities are the Model operands present at initialization time, plus
            // this operation, with several picks allowed.
            this.OperandsView.Selector = new ModelSelector(this.OperandsList.OfType<Model>().Concat(new[] { this }), multi: true);
        }

        protected override void OnDestroy()
        {
            // The operand list is emptied before the base teardown.
            OperandsList.Clear();

            base.OnDestroy();
        }

        public void CopyFrom(Difference source)
        {
            if (source is null) throw new ArgumentNullException("The source reference cannot be null.");

            source.CopyTo(this);
        }

        public void CopyTo(Difference target)
        {
            if (target is null) throw new ArgumentNullException("The target reference cannot be null.");

            base.CopyTo(target);

            // Entries are appended, so anything already in the target's list stays there ahead of
            // the copied operands.
            foreach (IEntity entity in this.OperandsList)
            {
                target.OperandsList.Add(entity);
            }
        }

        public override void RemoveOperand(Model model)
        {
            this.OperandsList.Remove(model);
        }

        protected override void UpdateBuilder()
        {
            base.UpdateBuilder();

            // The builder's list is rebuilt on each update: it is cleared, then each Model
            // operand's Data is added in list order.
            Builder.OperandsList.Clear();
            foreach (var operand in Operands)
            {
                Builder.OperandsList.Add(operand.Data);
            }
        }

        #endregion
    }
}
