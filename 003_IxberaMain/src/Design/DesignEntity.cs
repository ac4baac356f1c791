/*
 * Gives every design entity a fixed, read-only reference to its owning ProjectData, stored as an
 * entity property and registered as a feature. Each entity also gets a new random id.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Design
{
    /// <summary>
    /// A design entity for product design.
    /// </summary>
    public abstract class DesignEntity : PresentableEntity
    {
        //  PROPERTIES

        /// <summary>
        /// The root of this design.
        /// </summary>
        public ProjectData Root => RootProperty.Value as ProjectData;

        /// <summary>
        /// The property is typed as ProjectData but is read through an "as" cast, so Root returns
        /// null if the value is some other type.
        /// </summary>
        public IPropertyEntity RootProperty { get; }

        //  CONSTRUCTORS

        public DesignEntity(ProjectData root)
            : base(UniqueId.CreateFromPRNG())
        {
            // The coercion throws on null, and Editable and Mutable are both false, so the root is
            // fixed at construction.
            var propertyRoot = new PropertyEntity()
            {
                Caption = Format.Caption("Root"),
                Type = typeof(ProjectData),
                Coercion = e => e ?? throw new ArgumentNullException(),
                Value = root,
                Editable = false,
                Mutable = false
            };
            var featureRoot = (IFeature)propertyRoot;
            RootProperty = propertyRoot;
            AddFeature(featureRoot);
        }
    }
}
