namespace Ixbera.Main.Engine
{
    using Ixbera.Base.Input;
    using Ixbera.Base.Math;
    using Ixbera.Main.Input;

    /// <summary>
    /// Represents a <see cref="ClippingBox"/> plane.
    /// </summary>
    public sealed class ClippingBoxPlane : ClippingEntity
    {
        #region Fields

        /// <summary>
        /// The direction of this plane.
        /// </summary>
        private readonly Real3.Direction _direction;

        /// <summary>
        /// Whether dragging is active.
        /// </summary>
        private bool _draggingActive;

        /// <summary>
        /// The point where dragging started.
        /// </summary>
        private Real3 _draggingStart;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ClippingBoxPlane"/> class.
        /// </summary>
        /// <param name="direction">The direction.</param>
        public ClippingBoxPlane(Real3.Direction direction)
        {
            this._direction = direction;
            this._draggingActive = false;
            this._draggingStart = Real3.Zero;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the <see cref="Real3.Direction"/> of this <see cref="ClippingBoxPlane"/> instance.
        /// </summary>
        public Real3.Direction Direction
        {
            get { return this._direction; }
        }

        /// <summary>
        /// Gets or sets the 'dragging active' value.
        /// </summary>
        private bool DraggingActive
        {
            get { return this._draggingActive; }
            set { this._draggingActive = value; }
        }

        /// <summary>
        /// Gets or sets the 'dragging start' point.
        /// </summary>
        private Real3 DraggingStart
        {
            get { return this._draggingStart; }
            set { this._draggingStart = value; }
        }
        #endregion

        #region Event Handling

        /// <inheritdoc />
        protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
        {
            if (e.Button == MouseButton.Left)
            {
                var fragment = e.ScreenFragment;
                // A drag starts only when the picked screen fragment belongs to this plane. The
                // fragment position becomes the anchor for the projection.
                if (fragment.Id == this.Id)
                {
                    this.DraggingActive = true;
                    this.DraggingStart = fragment.Position;
                }
            }
        }

        /// <inheritdoc />
        protected override void OnMouseButtonReleased(MouseButtonEventArgs e)
        {
            if (e.Button == MouseButton.Left)
            {
                // Releasing the left button ends any drag on this plane, wherever the cursor is at
                // the time.
                this.DraggingActive = false;
                this.DraggingStart = Real3.Zero;
            }
        }

        /// <inheritdoc />
        protected override void OnMouseCursorMoved(MouseCursorEventArgs e)
        {
            if (this.DraggingActive)
            {
                // The drag axis is the plane's direction rotated by its global rotation and
                // normalised, so the drag follows the face even when the box is rotated.
                Real3 motionDirection = Quaternion.Apply(this.Transform.GlobalRotation, Real3.FromDirection(this.Direction)).Normalized;
                // The cursor is projected onto the line through the drag anchor along that axis.
                // If there is no projection, the move is ignored.
                if (e.HoveredView.FindLineProjection(this.DraggingStart, motionDirection, e.ScreenPosition, out Real3 position))
                {
                    // Move plane.
                    if (this.Parent is ClippingBox clippingBox)
                    {
                        // The world position is converted into the box's local space before
                        // MovePlane, because Shape is held in local coordinates.
                        clippingBox.MovePlane(this.Direction, Function.TransformPosition(this.Transform.InverseMatrix, position));
                        // The anchor is kept in world space, so the next projection starts from
                        // where this move ended.
                        this.DraggingStart = position;
                    }
                }
            }
        }
        #endregion
    }
}
