/*
 * A gizmo that shows an axis-aligned box through child entities, all created in the constructor.
 * There is one corner per GizmoBoundsCorner.LocationType value, one label per Real3.Axis value and
 * one plane per Real3.Direction value. Changing Box makes each child of those types recompute its
 * position, text or geometry. Interactive shows or hides the labels and planes and never affects
 * the corners. Both values live in feature properties, so edits through BoxProperty or
 * InteractiveProperty take the same path as the wrapper properties.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;

namespace Ixbera.Main
{
    public sealed class GizmoBounds : GizmoEntity
    {
        #region Public properties

        public AlignedBox Box
        {
            get { return this.BoxProperty.Value; }
            set { this.BoxProperty.Value = value; }
        }

        public Boolean Interactive
        {
            get { return this.InteractiveProperty.Boolean; }
            set { this.InteractiveProperty.Boolean = value; }
        }

        public PropertyAlignedBox BoxProperty { get; }
        public PropertyLogical InteractiveProperty { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Dispatches by child type, calling the refresh method that fits each kind. Children of
        /// any other type are left alone.
        /// </summary>
        private void HandleBoxChanged(Object sender, ValueChangedArgs<AlignedBox> e)
        {
            foreach (var item in this.Children)
            {
                var corner = item as GizmoBoundsCorner;
                var label = item as GizmoBoundsLabel;
                var plane = item as GizmoBoundsPlane;
                if (corner != null)
                {
                    corner.UpdatePosition();
                }
                else if (label != null)
                {
                    label.Update();
                }
                else if (plane != null)
                {
                    plane.UpdateGeometry();
                }
            }
        }

        /// <summary>
        /// Labels and planes take the new Interactive value. The event args are ignored and the
        /// property is read back instead.
        /// </summary>
        private void HandleInteractiveChanged(Object sender, ValueChangedArgs<Logical> e)
        {
            foreach (var item in this.Children)
            {
                var label = item as GizmoBoundsLabel;
                var plane = item as GizmoBoundsPlane;
                if (label != null) 
                {
                    label.Visible = this.Interactive;
                }
                else if (plane != null)
                {
                    plane.Visible = this.Interactive;
                }
            }
        }

        #endregion

        #region Object model

        /// <summary>
        /// The box starts as AlignedBox.CentralUnitCube and Interactive starts false, so labels and
        /// planes are created hidden to match. Each child is parented before its first update and
        /// refreshed once here, because the change handlers are subscribed only at the end and the
        /// initial values never raise them.
        /// </summary>
        public GizmoBounds() : base()
        {
            var boxProperty = new PropertyAlignedBox
            {
                Caption = Format.Caption("Box"),
                Value = AlignedBox.CentralUnitCube
            };
            BoxProperty = boxProperty;
            this.AddFeature(boxProperty);

            var interactiveProperty = new PropertyLogical
            {
                Caption = Format.Caption("Interactive"),
                Value = Logical.False
            };
            InteractiveProperty = interactiveProperty;
            this.AddFeature(interactiveProperty);

            foreach (var item in Enum.GetValues(typeof(GizmoBoundsCorner.LocationType)))
            {
                var corner = new GizmoBoundsCorner((GizmoBoundsCorner.LocationType)item);
                corner.Parent = this;
                corner.UpdateMesh();
                corner.UpdatePosition();
            }

            foreach (var item in Enum.GetValues(typeof(Real3.Axis)))
            {
                var label = new GizmoBoundsLabel((Real3.Axis)item);
                label.Parent = this;
                label.Visible = false;
                label.Update();
            }

            foreach (var item in Enum.GetValues(typeof(Real3.Direction)))
            { 
                var plane = new GizmoBoundsPlane((Real3.Direction)item);
                plane.Parent = this;
                plane.Visible = false;
                plane.UpdateGeometry();
            }

            this.InteractiveProperty.ValueChanged += this.HandleInteractiveChanged;
            this.BoxProperty.ValueChanged += this.HandleBoxChanged;
        }

        #endregion
    }
}
