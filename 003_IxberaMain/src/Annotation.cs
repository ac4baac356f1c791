using System;
using System.Linq;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;

namespace Ixbera.Main
{
    public sealed class Annotation : PresentableEntity
    {
        /// <summary>Property indicating whether this annotation shall be listed in the corresponding report.</summary>
        /// <remarks>Value type is <c>Logical</c>.</remarks>
        public IPropertyLogical MarkedProperty { get; }
        /// <summary>Property indicating whether this annotation shall be listed in the corresponding report.</summary>
        public bool Marked { get => MarkedProperty.Boolean; set => MarkedProperty.Boolean = value; }

        /// <summary>Property indicating whether this annotation shall be visible in all corresponding views.</summary>
        /// <remarks>Value type is <c>Logical</c>.</remarks>
        public IPropertyLogical VisibleProperty { get; }
        /// <summary>Property indicating whether this annotation shall be visible in all corresponding views.</summary>
        public bool Visible { get => VisibleProperty.Boolean; set => VisibleProperty.Boolean = value; }

        /// <summary>Property indicating the style of this annotation.</summary>
        /// <remarks>Value type is <c>AnnotationStyle</c>.</remarks>
        public IPropertyEnumeration StyleProperty { get; }
        /// <summary>Context menu for changing the style of this annotation.</summary>
        public CommandMenu StyleMenu { get; }
        /// <summary>Property indicating the style of this annotation.</summary>
        public AnnotationStyle Style { get => (AnnotationStyle)StyleProperty.Value; set => StyleProperty.Value = (ulong)value; }

        /// <summary>Property indicating additional comments associated with this annotation.</summary>
        /// <remarks>The intended use case is for manual verification.</remarks>
        /// <remarks>Value type is <c>string</c>.</remarks>
        public IPropertyString CommentProperty { get; }
        /// <summary>Property indicating additional comments associated with this annotation.</summary>
        /// <remarks>The intended use case is for manual verification.</remarks>
        public string Comment { get => CommentProperty.Value; set => CommentProperty.Value = value; }

        /// <summary>Property indicating an aliased string that can be displayed to the user.</summary>
        /// <remarks>The intended use case allows for assignment inside the <c>Extract</c> function.</remarks>
        /// <remarks>Value type is <c>string</c>.</remarks>
        public IPropertyString ValueProperty { get; }
        /// <summary>Property indicating an aliased string that can be displayed to the user.</summary>
        /// <remarks>The intended use case allows for assignment inside the <c>Extract</c> function.</remarks>
        public string Value { get => ValueProperty.Value; set => ValueProperty.Value = value; }

        /// <summary>Property indicating the target position of this annotation.</summary>
        /// <remarks>Value type is <c>Real3</c>.</remarks>
        public IPropertyReal3 PositionProperty { get; }
        /// <summary>Property indicating the target position of this annotation.</summary>
        public Real3 Position { get => PositionProperty.Value; set => PositionProperty.Value = value; }

        /// <summary>Property indicating the projected offset from the target position of this annotation to the display position.</summary>
        /// <remarks>Value type is <c>Real2</c>.</remarks>
        public IPropertyReal2 SpacingProperty { get; }
        /// <summary>Property indicating the projected offset from the target position of this annotation to the display position.</summary>
        public Real2 Spacing { get => SpacingProperty.Value; set => SpacingProperty.Value = value; }

        /// <summary>Property indicating the gizmo of this annotation.</summary>
        /// <remarks>Value type is <c>AnnotationGizmo</c>.</remarks>
        public IPropertyEntity GizmoProperty { get; }
        /// <summary>Property indicating the gizmo of this annotation.</summary>
        public AnnotationGizmo Gizmo { get => GizmoProperty.Value as AnnotationGizmo; private set => GizmoProperty.Value = value; }

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            // A ProjectWorkspace is required, because the gizmo is attached under its gizmo group.
            // Without one, initialization throws before any gizmo is made.
            var project = dependencies.Filter<ProjectWorkspace>().FirstOrDefault() ?? throw new ArgumentException($"{GetType()}.{nameof(OnInitialize)}: " + $"Missing dependency ({typeof(ProjectWorkspace)}).");

            // The gizmo is created and initialized with no dependencies before it gets a parent,
            // so it exists only while this annotation is initialized.
            Gizmo = new AnnotationGizmo(this);
            Gizmo.Initialize(new EntityList());
            Gizmo.Parent = project.Gizmos;
        }
        protected override void OnDestroy()
        {
            // The gizmo is destroyed first, then detached, then the reference is cleared.
            // OnDestroy requires an earlier OnInitialize, because Gizmo would otherwise be null.
            Gizmo.Destroy();
            Gizmo.Parent = null;
            Gizmo = null;

            base.OnDestroy();
        }

        /// <summary>
        /// Marked and Value are not copied, so the target keeps its own report flag and alias text.
        /// </summary>
        public static void Copy(Annotation source, Annotation target)
        {
            target.Style = source.Style;
            target.Comment = source.Comment;
            target.Position = source.Position;
            target.Spacing = source.Spacing;
            target.Visible = source.Visible;
        }
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // Returns null for any other entity type, so other construction handlers can claim it.
            entity = context.EntityType == typeof(Annotation) ? new Annotation(context.EntityId) : null;
        }
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            if (entity is Annotation annotation)
            {
                // Files from build 2575 on keep the same field order as Serialize, including
                // Marked. Older files have no Marked field and store Visible last, so reordering
                // either branch misreads existing projects.
                if (context.Manifest.Version.Build >= 2575)
                {
                    context.Deserialize(annotation.MarkedProperty);
                    context.Deserialize(annotation.VisibleProperty);
                    context.Deserialize(annotation.StyleProperty);
                    context.Deserialize(annotation.CommentProperty);
                    context.Deserialize(annotation.PositionProperty);
                    context.Deserialize(annotation.SpacingProperty);
                }
                else
                {
                    context.Deserialize(annotation.StyleProperty);
                    context.Deserialize(annotation.CommentProperty);
                    context.Deserialize(annotation.PositionProperty);
                    context.Deserialize(annotation.SpacingProperty);
                    context.Deserialize(annotation.VisibleProperty);
                }
            }
        }
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            if (entity is Annotation annotation)
            {
                // The result of TryFind is ignored. If no workspace is found, the list carries
                // whatever the out value holds, and OnInitialize throws when no ProjectWorkspace
                // is in it.
                context.Environment.TryFind<ProjectWorkspace>(out var project);
                var dependencies = new EntityList
                {
                    project
                };
                annotation.Initialize(dependencies);
            }
        }
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            if (entity is Annotation annotation)
            {
                // This order must match the build 2575 branch of Deserialize. Value and Gizmo are
                // not persisted.
                context.Serialize(annotation.MarkedProperty);
                context.Serialize(annotation.VisibleProperty);
                context.Serialize(annotation.StyleProperty);
                context.Serialize(annotation.CommentProperty);
                context.Serialize(annotation.PositionProperty);
                context.Serialize(annotation.SpacingProperty);
            }
        }

        public static Annotation Create(ProjectData data, ProjectWorkspace workspace)
        {
            var annotation = new Annotation
            {
                Name = string.Format("{0} {1}", nameof(Annotation), ++data.AnnotationCount)
            };
            var dependencies = new EntityList
            {
                workspace
            };
            // Initialized before being added to the project, so listed annotations always have a
            // gizmo.
            annotation.Initialize(dependencies);
            data.Annotations.Add(annotation);

            return annotation;
        }

        public Annotation() : this(UniqueId.CreateFromPRNG())
        {
        }
        private Annotation(UniqueId id) : base(id)
        {
            IPropertyLogical propertyLogical;

            MarkedProperty = propertyLogical = new PropertyLogical
            {
                Caption = Format.Caption(nameof(Marked)),
                GlyphFalse = GlyphType.ItemMarkedFalse,
                GlyphTrue = GlyphType.ItemMarkedTrue,
                Boolean = false,
                Visible = false
            };
            AddFeature(propertyLogical);
            VisibleProperty = propertyLogical = new PropertyLogical
            {
                Caption = Format.Caption(nameof(Visible)),
                GlyphFalse = GlyphType.VisibilityFalse,
                GlyphTrue = GlyphType.VisibilityTrue,
                Boolean = true,
                Visible = false
            };
            AddFeature(propertyLogical);

            var propertyEnumeration = new PropertyEnumeration
            {
                Caption = Format.Caption(nameof(Style)),
                Type = typeof(AnnotationStyle),
                Value = (ulong)AnnotationStyle.Note,
                Visible = false
            };
            AddFeature(StyleProperty = propertyEnumeration);
            AddFeature(StyleMenu = new AnnotationStyleMenu(this)
            {
                Caption = Format.Caption(nameof(Style))
            });

            var propertyString = new PropertyString
            {
                Caption = Format.Caption(nameof(Comment)),
                Multiline = true,
                Value = "Your annotation here."
            };
            AddFeature(CommentProperty = propertyString);
            AddFeature(ValueProperty = new PropertyString
            {
                Caption = Format.Caption(nameof(Value)),
                Visible = false
            });

            var propertyReal3 = new PropertyReal3
            {
                Caption = Format.Caption(nameof(Position)),
                Value = Real3.Zero
            };
            AddFeature(PositionProperty = propertyReal3);
            var propertyReal2 = new PropertyReal2
            {
                Caption = Format.Caption(nameof(Spacing)),
                Coercion = v => Function.Clamp(v, -5.0, +5.0),
                Value = new Real2(0.5, 1.0)
            };
            AddFeature(SpacingProperty = propertyReal2);

            var propertyEntity = new PropertyEntity
            {
                Caption = Format.Caption(nameof(Gizmo)),
                Type = typeof(AnnotationGizmo),
                Visible = false
            };
            AddFeature(GizmoProperty = propertyEntity);
        }
    }
}
