/*
 * Moves an entity's position by a user-edited offset, measured from the position and rotation
 * captured at construction. The offset is applied either along world axes or along the axes of the
 * captured rotation. Changing Mode resets the offset to zero and recomputes the position. Changing
 * Offset recomputes the position from the captured values. Neither path reads the live position,
 * so the entity is always placed relative to where it started.
 */
#region Using Directives

using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Design;

#endregion Using Directives

namespace Ixbera.Main.Modeling
{
    public sealed class EditorTranslation : PresentableEntity
    {
        /// <summary>
        /// The enum is stored in the enumeration property as a ulong and cast back on read.
        /// </summary>
        public EditorTranslationMode Mode { get => (EditorTranslationMode)this.ModeProperty.Value; set => this.ModeProperty.Value = (ulong)value; }
        public Real3 Offset { get => this.OffsetProperty.Value; set => this.OffsetProperty.Value = value; }

        /// <summary>
        /// Captured once in the constructor and never refreshed, so later outside edits to the
        /// position are overwritten on the next update.
        /// </summary>
        private Real3 OriginalPosition { get; set; }
        private Quaternion OriginalRotation { get; set; }
        //
        private IPropertyReal3 PositionProperty { get; }
        private IPropertyQuaternion RotationProperty { get; }
        //
        public IPropertyEnumeration ModeProperty { get; }
        public IPropertyReal3 OffsetProperty { get; }

        private void UpdatePosition()
        {
            // For a mode that is neither Global nor Local, the position property is left
            // unchanged.
            if (this.Mode == EditorTranslationMode.Global)
            {
                this.PositionProperty.Value = this.OriginalPosition + this.Offset;
            }
            else if (this.Mode == EditorTranslationMode.Local)
            {
                // The offset is rotated by the captured rotation before it is added, so (0,0,1)
                // moves along the entity's own third axis rather than the world's.
                this.PositionProperty.Value = this.OriginalPosition + this.OriginalRotation * this.Offset;
            }
        }

        private void HandleModeChanged(object sender, EventArgs e)
        {
            // If the offset was not already zero, this assignment can itself raise OffsetChanged;
            // the explicit update then repositions again with the same result.
            this.Offset = Real3.Zero;
            this.UpdatePosition();
        }

        private void HandleOffsetChanged(object sender, EventArgs e)
        {
            this.UpdatePosition();
        }

        public EditorTranslation(IPropertyReal3 positionProperty, IPropertyQuaternion rotationProperty) : base(UniqueId.CreateFromPRNG())
        {
            this.PositionProperty = positionProperty ?? throw new ArgumentNullException(nameof(positionProperty));
            this.RotationProperty = rotationProperty ?? throw new ArgumentNullException(nameof(rotationProperty));
            this.OriginalPosition = positionProperty.Value;
            this.OriginalRotation = rotationProperty.Value;
            var modeProperty = new PropertyEnumeration()
            {
                Caption = Format.Caption("Mode"),
                Type = typeof(EditorTranslationMode),
                Value = (ulong)EditorTranslationMode.Global,
            };
            this.AddFeature(modeProperty, -1);
            this.ModeProperty = modeProperty;
            var offsetProperty = new PropertyReal3()
            {
                Caption = Format.Caption("Offset"),
                Value = Real3.Zero,
            };
            this.AddFeature(offsetProperty, -1);
            this.OffsetProperty = offsetProperty;
            // Handlers are attached only after both properties have their initial values, so
            // construction does not move the entity.
            this.ModeProperty.ValueChanged += this.HandleModeChanged;
            this.OffsetProperty.ValueChanged += this.HandleOffsetChanged;
        }
    }
}
