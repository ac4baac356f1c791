/*
 * Base class for the elements of the design layout. Each element keeps a parent compound, a
 * transform and a gizmo as property entities, which the constructor registers as features. It also
 * has a context menu whose two commands move the element to the workspace locator or remove it
 * from the current project's layout. LinkParent keeps the compounds' child lists in step with
 * Parent and rebuilds the local transform when the parent changes. OnInitialize and OnDestroy
 * bracket the owned transform's lifetime, and the static hooks persist the parent and transform
 * properties.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Text;

using Ixbera.Main.Binding;

namespace Ixbera.Main.Design
{
    public abstract class LayoutElement : Ixbera.Main.Binding.PresentableEntity
    {
        /// <summary>
        /// Reads through ParentProperty with an as cast, so a stored value that is not a Compound
        /// reads as null. Within this class only LinkParent assigns it, but the public
        /// ParentProperty can still be written without touching any child list.
        /// </summary>
        public Compound Parent { get { return ParentProperty.Value as Compound; } private set { ParentProperty.Value = value; } }
        public LayoutTransform Transform { get { return TransformProperty.Value as LayoutTransform; } set { TransformProperty.Value = value; } }
        /// <summary>
        /// Nothing in this class assigns a gizmo, so this reads null until a derived class sets
        /// one.
        /// </summary>
        public BasicGizmo Gizmo { get { return GizmoProperty.Value as BasicGizmo; } protected set { GizmoProperty.Value = value; } }
        public IPropertyEntity ParentProperty { get; }
        public IPropertyEntity TransformProperty { get; }
        public IPropertyEntity GizmoProperty { get; }
        public CommandMenu ContextMenu { get; }
        private NameSync ContextMenuNameSync { get; set; }
        protected ICommand MoveToLocatorCommand { get; }
        protected ICommand RemoveCommand { get; }
        /// <summary>
        /// Handles detaching, attaching and moving the same way. With the element under A,
        /// LinkParent(B) removes it from A's list, adds it to B's, sets Parent to B and rebuilds
        /// the local transform. LinkParent(null) only detaches it. LinkParent(A) removes the
        /// element from A's list and adds it back, but leaves Parent and the transform as they are.
        /// </summary>
        public void LinkParent(Compound parent)
        {
            Compound current = Parent;
            Compound subordinate = parent;

            if (current != null)
            {
                current.ChildrenList.Remove(this);
            }

            if (subordinate != null)
            {
                subordinate.ChildrenList.Add(this);
            }

            if (subordinate != current)
            {
                Parent = subordinate;
                // The local transform is recomputed from the transform's global scale, rotation
                // and position, and only when the parent actually changed.
                Transform.UpdateLocal(Transform.GlobalScale, Transform.GlobalRotation, Transform.GlobalPosition);
            }
        }
        public void MoveToLocator()
        {
            // Reads the application-wide current project without a null check, so a current
            // project with a workspace locator must exist.
            Project project = Application.Instance.ProjectManager.CurrentData;
            Transform.GlobalPosition = project.Workspace.Locator.Position;
        }
        public void Remove()
        {
            // Removal goes through the layout's RemoveElements with a one-element array; it does
            // not detach the element here.
            Application.Instance.ProjectManager.CurrentData.Layout.RemoveElements(new[] { this });
        }

        //
        // EditableEntity implementation
        //

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);
            // The transform is initialized after the base class, with an empty dependency list;
            // OnDestroy tears things down in the reverse order.
            Transform.Initialize(new EntityList());
            SubscribeEvents();
        }
        protected override void OnDestroy()
        {
            UnsubscribeEvents();
            Transform.Destroy();
            base.OnDestroy();
        }

        //
        // Private Interface
        //

        private void SubscribeEvents()
        {

        }
        private void UnsubscribeEvents()
        {

        }

        //
        // Serialization
        //

        [EntityDeserialization]
        public static new void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // Files whose manifest build is 2067 or lower skip both reads and keep the
            // constructor's defaults: no parent and a fresh LayoutTransform. For example, build
            // 2067 reads nothing and build 2068 reads both. Reads follow Serialize's order, parent
            // then transform; the gizmo is never persisted.
            if (entity is LayoutElement element && context.Manifest.Version.Build > 2067UL)
            {
                context.Deserialize(element.ParentProperty);
                context.Deserialize(element.TransformProperty);
            }
        }
        [EntitySerialization]
        public new static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            if (entity is LayoutElement element)
            {
                context.Serialize(element.ParentProperty);
                context.Serialize(element.TransformProperty);
            }
        }

        protected LayoutElement(UniqueId id) : base(id)
        {
            IPropertyEntity prop;

            // Parent
            ParentProperty = new PropertyEntity()
            {
                Caption = Format.Caption("Parent"),
                Type = typeof(Compound),
                Unlinking = true
            };
            prop = ParentProperty;
            AddFeature(prop, -1);

            // Transform
            TransformProperty = new PropertyEntity()
            {
                Caption = Format.Caption("Transform"),
                Type = typeof(LayoutTransform),
                Value = new LayoutTransform(this),
                Visible = false,
                Editable = false,
                Unlinking = false
            };
            prop = TransformProperty;
            // Each element gets its own LayoutTransform, built around the element itself, with
            // Visible and Editable off.
            AddFeature(prop, -1);

            // Gizmo
            GizmoProperty = new PropertyEntity()
            {
                Caption = Format.Caption("Gizmo"),
                Editable = false
            };
            prop = GizmoProperty;
            AddFeature(prop, -1);

            // MoveToLocator
            ContextMenu = new CommandMenu();
            ContextMenu.AddCommand(MoveToLocatorCommand = new Command()
            {
                Caption = Format.Caption("MoveToLocator"),
                Description = "Translates this element to the current locator position.",
                Glyph = GlyphType.WorkspaceLocator,
                Action = new CommandAction(MoveToLocator)
            });
            ContextMenu.AddCommand(RemoveCommand = new Command()
            {
                Caption = Format.Caption("Remove"),
                Description = "Removes this element from the project.",
                Glyph = GlyphType.DesignRemoveObject,
                Action = new CommandAction(Remove)
            });
            ContextMenuNameSync = new NameSync(ContextMenu, this, null);
        }
    }
}
