using System;

using Ixbera.Base;
using Ixbera.Base.Binding;

using Math = Ixbera.Base.Math;
using Text = Ixbera.Base.Text;

using Ixbera.Main.Binding;
using Ixbera.Main.Cascade;

namespace Ixbera.Main.Design
{
    /// <summary>
    /// Represents a <see cref="PresentableEntity"/> building pattern.
    /// </summary>
    public class NullBuilder : PresentableEntity, IPatternBuilder
    {
        #region Properties

        /// <summary>
        /// The <see cref="IModelData"/> of the pattern.
        /// </summary>
        public IModelData Model
        {
            get => ModelProperty.Value as IModelData;
            set => ModelProperty.Value = value;
        }

        /// <summary>
        /// The <see cref="IModelData"/> of the pattern sketch.
        /// </summary>
        public IModelData Sketch
        {
            get => SketchProperty.Value as IModelData;
            set => SketchProperty.Value = value;
        }

        /// <summary>
        /// The <see cref="Message"/> produced by the pattern builder, or <see langword="null"/> if none.
        /// </summary>
        public IMessage Message
        {
            get => MessageProperty.Value as IMessage;
            set => MessageProperty.Value = value;
        }

        /// <summary>
        /// The <see cref="IPropertyEntity"/> of the <see cref="Model"/>.
        /// </summary>
        public IPropertyEntity ModelProperty { get; }

        /// <summary>
        /// The <see cref="IPropertyEntity"/> of the <see cref="Sketch"/>.
        /// </summary>
        public IPropertyEntity SketchProperty { get; }

        /// <summary>
        /// The <see cref="IPropertyEntity"/> of the <see cref="Message"/>.
        /// </summary>
        public IPropertyEntity MessageProperty { get; }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public IntPtr NativeHandle => throw new NotImplementedException();

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public int ReferenceCount => throw new NotImplementedException();

        #endregion

        #region Methods

        /// <summary>
        /// Updates the <see cref="WorldCollider"/>.
        /// </summary>
        public void UpdateCollider()
        { }

        /// <summary>
        /// Updates the <see cref="Model"/> and <see cref="Sketch"/> properties.
        /// </summary>
        public void UpdateProperties()
        { }

        /// <summary>
        /// Updates the <see cref="Model"/>.
        /// </summary>
        public void UpdateModel()
        { }

        /// <summary>
        /// Updates the <see cref="Sketch"/>.
        /// </summary>
        public void UpdateSketch()
        { }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public void LockAccess()
        { }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public Boolean TryLockAccess() => true;

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public void UnlockAccess()
        { }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public void Dispose()
        { }

        #endregion

        #region Constructors

        /// <summary>
        /// This builder does nothing: its update and lock methods are empty, TryLockAccess always
        /// succeeds, and NativeHandle and ReferenceCount throw when read.
        /// </summary>
        public NullBuilder() : base(UniqueId.CreateFromPRNG())
        {
            {
                var property = new PropertyEntity()
                {
                    Caption = Text.Format.Caption("Model"),
                };

                // Model and Sketch start with new model data from the kernel, so their getters
                // return a value from construction onwards.
                property.Value = Application.Instance.ModelingKernel.CreateModelData();

                ModelProperty = property;

                base.AddFeature(property);
            }
            {
                var property = new PropertyEntity()
                {
                    Caption = Text.Format.Caption("Sketch"),
                };

                property.Value = Application.Instance.ModelingKernel.CreateModelData();

                SketchProperty = property;

                base.AddFeature(property);
            }

            {
                var property = new PropertyEntity()
                {
                    Caption = Text.Format.Caption("Message"),
                };

                // Message has no initial value, so it reads null until something sets it.
                MessageProperty = property;

                base.AddFeature(property);
            }
        }

        #endregion
    }
}
