/*
 * Base for models whose geometry is produced by an OperationBuilder from child operands, which are
 * primitives or other operations. Update runs UpdateCoroutine inside a dialog task. That coroutine
 * checks for circular references, rebuilds every operand depth-first, and then rebuilds this
 * operation's own shape and mesh. Progress is split by operand count so that each primitive or
 * operation in the tree weighs the same. The builder writes into the same shape object that Data
 * holds, because OnInitialize assigns it there.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Design;

#endregion Using Directives

namespace Ixbera.Main.Modeling
{
    public abstract class Operation : Model
    {
        /// <summary>
        /// The `as` cast yields null when the property holds an entity that is not an
        /// OperationBuilder.
        /// </summary>
        public OperationBuilder Builder { get => (this.BuilderProperty.Value as OperationBuilder); set => this.BuilderProperty.Value = value; }

        public IPropertyEntity BuilderProperty { get; }

        public abstract IEnumerable<Model> Operands { get; }

        protected ICommand UpdateCommand { get; }

        public abstract void RemoveOperand(Model model);
        
        /// <summary>
        /// The dialog is opened before the task starts, so it is showing while the coroutine runs.
        /// </summary>
        public void Update()
        {
            var task = new CoroutineTask(this.UpdateCoroutine, "UpdateCoroutine");
            var dialog = new DialogTask(task);
            dialog.Open();
            task.Execute();
        }
        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);
            // The builder and Data then share one shape instance, so Builder.UpdateShape fills the
            // shape that UpdateSelfRoutine later converts to a mesh.
            this.Builder.Shape = this.Data.Shape;
        }

        protected override void OnDestroy()
        {
            this.Data.Shape.Clear();
            base.OnDestroy();
        }

        /// <summary>
        /// The base only copies the name into Data.
        /// </summary>
        protected virtual void UpdateBuilder()
        {
            // [note] Should be overriden by derived builders if additional data is updated.
            this.Data.Name = this.Name;
        }

        /// <summary>
        /// Delegates to the source's CopyTo, so all copying happens in CopyTo and the base Model
        /// copy.
        /// </summary>
        protected void CopyFrom(Operation source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("The source reference cannot be null.");
            }
            source.CopyTo(this);
        }

        protected void CopyTo(Operation target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("The target reference cannot be null.");
            }
            //
            base.CopyTo(target);
        }

        /// <remarks>Skips <c>this</c> model and only checks child models.</remarks>
        private bool TryFindModel(Model model, out Operation parent)
        {
            foreach (var operand in this.Operands)
            {
                if (operand == model)
                {
                    parent = this;
                    return true;
                }
                // Recurses into nested operations; parent is the operation that directly holds the
                // match, not the top-level one.
                if (operand is Operation operation && operation.TryFindModel(model, out parent))
                {
                    return true;
                }
            }
            parent = null;
            return false;
        }

        /// <summary>
        /// Counts every primitive and operation below this one. An operation counts itself plus its
        /// subtree, and operands of other kinds are not counted. Example: operands [Primitive,
        /// Operation{Primitive, Primitive}] give 1 + (2 + 1) = 4.
        /// </summary>
        private int FindOperandCount()
        {
            var count = 0;
            foreach (var operand in this.Operands)
            {
                if (operand is Primitive primitive)
                {
                    count += 1;
                    continue;
                }
                if (operand is Operation operation)
                {
                    count += operation.FindOperandCount() + 1;
                    continue;
                }
            }
            return count;
        }

        public IEnumerator UpdateCoroutine(ICoroutineExecution execution)
        {
            // The circular-reference check is given weight 0.0, so it adds nothing to progress.
            yield return Coroutine.Wait(0500uL);
            //
            yield return Coroutine.Branch(execution, this.CheckCircularReferencesRoutine, "CheckCircularReferencesRoutine", 0.0, false);
            //
            var operandCount = this.FindOperandCount();
            // With 4 operands below, operandEffort is 1/5 = 0.2, so the hierarchy gets 0.8 and the
            // self rebuild 0.2. With no operands, operandEffort is 1 and the hierarchy gets 0.
            var operandEffort = 1.0 / (operandCount + 1);
            yield return Coroutine.Branch(execution, x => this.UpdateHierarchyRoutine(x, operandCount), "UpdateHierarchyRoutine", 1.0 - operandEffort, false);
            yield return Coroutine.Branch(execution, this.UpdateSelfRoutine, "UpdateSelfRoutine", operandEffort, false);
            //
            execution.Result = TaskResult.Success;
        }

        private IEnumerator UpdateHierarchyRoutine(ICoroutineExecution execution, int operandCount)
        {
            foreach (var operand in this.Operands)
            {
                if (operand is Primitive primitive)
                {
                    // Each primitive gets 1/operandCount of the hierarchy weight. This division is
                    // reached only when at least one operand exists, so operandCount is never 0
                    // here.
                    yield return Coroutine.Branch(execution, primitive.BuildCoroutine, "BuildCoroutine", 1.0 / operandCount, false);
                    continue;
                }
                if (operand is Operation operation)
                {
                    // A nested operation weighs its own subtree plus itself. In the example above
                    // it gets 3/4 and the primitive 1/4, which sum to 1.
                    var operandCountAtOrBelow = operation.FindOperandCount() + 1;
                    //
                    yield return Coroutine.Branch(execution, operation.UpdateCoroutine, "UpdateCoroutine", (double)operandCountAtOrBelow / operandCount, false);
                    continue;
                }
            }
            execution.Result = TaskResult.Success;
        }

        private IEnumerator UpdateSelfRoutine(ICoroutineExecution execution)
        {
            // Runs after all operands are rebuilt, so the builder sees their current shapes.
            this.UpdateBuilder();
            //
            execution.Progress = 0.1;
            yield return Coroutine.Wait(100uL);
            //
            this.Builder.UpdateShape();
            //
            execution.Progress = 0.8;
            yield return Coroutine.Wait(100uL);
            //
            var converter = Application.Instance.ModelingKernel.CreateModelConverter();
            converter.Shape = this.Data.Shape;
            converter.Mesh = this.Data.Mesh;
            yield return converter.ShapeToMesh();
            //
            execution.Progress = 1.0;
            yield return Coroutine.Wait(500uL);
            //
            execution.Result = TaskResult.Success;
        }

        private IEnumerator CheckCircularReferencesRoutine(ICoroutineExecution execution)
        {
            // Searches this operation's descendants for itself; a hit means some nested operation
            // lists this one as an operand.
            if (this.TryFindModel(this, out var parentModel))
            {
                var errorDialog = new DialogFailure($"Circular reference detected:\n{parentModel.Name} references {this.Name}.");
                yield return errorDialog.Begin(null);
                execution.Result = TaskResult.Failure;
                yield break;
            }
            execution.Result = TaskResult.Success;
        }

        /// <inheritdoc/>
        [EntityDeserialization]
        public new static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // Operation adds no persisted fields of its own, so both hooks forward to Model for
            // Operation instances and ignore other entities.
            if (entity is Operation model)
            {
                Model.Deserialize(context, model);
            }
        }

        /// <inheritdoc/>
        [EntitySerialization]
        public new static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            if (entity is Operation model)
            {
                Model.Serialize(context, model);
            }
        }

        protected Operation(UniqueId id, OperationBuilder builder) : base(id)
        {
            // A builder is required because Builder is used unguarded in OnInitialize and
            // UpdateSelfRoutine.
            if (builder == null)
            {
                throw new ArgumentNullException(nameof(builder));
            }
            //
            var builderProperty = new PropertyEntity()
            {
                Caption = Format.Caption("Builder"),
                Visible = false,
                Value = builder,
            };
            this.AddFeature(builderProperty, -1);
            this.BuilderProperty = builderProperty;
            //
            var updateCommand = new Command()
            {
                Caption = Format.Caption("Update"),
                Glyph = GlyphType.ItemUpdate,
                Action = this.Update,
            };
            this.UpdateCommand = updateCommand;
            // The update command is placed only in the context menu and is not added as a feature.
            this.ContextMenu.AddCommand(updateCommand);
        }
    }
}
