/*
 * Top of the layout tree: a sealed compound that hides its own gizmo once initialized and raises
 * TreeChanged whenever its children change. The entity system builds it through Create, which
 * keeps the stored id, and then Initialize, which passes the workspace and the project data as
 * dependencies. Serialization is left entirely to Compound.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;

namespace Ixbera.Main.Design
{
    public sealed class LayoutRoot : Compound
    {
        public event LayoutTreeChangedHandler TreeChanged;     

        private void SubscribeEvents()
        {

        }
        private void UnsubscribeEvents()
        {

        }

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);
            // Gizmo must already be set when base.OnInitialize returns; a null gizmo would throw
            // here.
            Gizmo.Visible = false;
            SubscribeEvents();
        }
        protected override void OnDestroy()
        {
            UnsubscribeEvents();
            base.OnDestroy();
        }

        protected override void OnChildrenChanged()
        {
            base.OnChildrenChanged();

            LayoutTreeChangedArgs args = new LayoutTreeChangedArgs();
            // Raised after the base handling, with empty args; the null-conditional call skips it
            // when nothing is subscribed.
            TreeChanged?.Invoke(this, args);
        }

        //
        // Serialization
        //

        [EntityConstruction]
        public static new void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // Because the class is sealed, only an exact LayoutRoot request gets an instance; any
            // other type yields null.
            entity = context.EntityType == typeof(LayoutRoot) ? 
                new LayoutRoot(context.EntityId) : 
                null;
        }
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            if (entity is LayoutRoot layout)
            {
                // The TryFind results are ignored, so whatever each call leaves in its out
                // variable goes into the list, workspace first and data second.
                context.Environment.TryFind<ProjectWorkspace>(out var workspace);
                context.Content.TryFind<ProjectData>(out var data);
                EntityList dependencies = new EntityList() { workspace, data };
                layout.Initialize(dependencies);
            }
        }
        [EntityDeserialization]
        public static new void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            Compound.Deserialize(context, entity);
        }
        [EntitySerialization]
        public new static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            Compound.Serialize(context, entity);
        }

        /// <summary>
        /// A new root gets a fresh id; the private constructor keeps the id supplied by Create.
        /// </summary>
        public LayoutRoot() : 
            this(UniqueId.CreateFromPRNG())
        {
        }
        private LayoutRoot(UniqueId id) : 
            base(id)
        {
        }
    }
}
