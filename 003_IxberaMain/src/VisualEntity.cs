using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;

namespace Ixbera.Main
{
    /// <summary>
    /// Workspace entity with a visibility flag that is passed on to its visual children.
    /// </summary>
    public abstract class VisualEntity : WorkspaceEntity
    {
        #region --- Properties ---

        /// <summary> Gets or sets a flag determining whether this entity is visible.</summary>
        public Boolean Visible
        {
            get { return this.VisibleProperty.Boolean; }
            set { this.VisibleProperty.Boolean = value; }
        }

        /// <summary> Gets the property holding the visibility flag of this entity. Changes are passed on to the visual child entities.</summary>
        public IPropertyLogical VisibleProperty
        {
            get;
        }

        #endregion

        #region --- Event Handling ---

        /// <summary>Defines how the entity reacts when the VisibleProperty changes.</summary>
        private void HandleVisibleChanged(Object sender, ValueChangedArgs<Logical> e)
        {
            // The child's own handler passes the value further down, so a change reaches every
            // visual descendant. Children that are not VisualEntity are skipped, and their
            // subtrees are not reached.
            foreach (var child in this.Children)
            {
                var entity = child as VisualEntity;
                if (entity != null)
                {
                    entity.Visible = this.Visible;
                }
            }
        }

        #endregion

        #region --- Constructors/Destructor ---

        /// <summary>Constructs a visual entity.</summary>
        public VisualEntity()
        {
            var visibleProperty = new PropertyLogical();
            visibleProperty.Caption = Format.Caption("Visible");
            visibleProperty.GlyphFalse = Base.Binding.GlyphType.VisibilityFalse;
            visibleProperty.GlyphTrue = Base.Binding.GlyphType.VisibilityTrue;
            // Set before the handler is subscribed, so the initial value is not pushed to any
            // children.
            visibleProperty.Boolean = true;
            {
                this.VisibleProperty = visibleProperty;
                this.AddFeature(visibleProperty);
            }

            visibleProperty.ValueChanged += this.HandleVisibleChanged;
        }

        #endregion
    }
}
