using System.Diagnostics.CodeAnalysis;
using Ixbera.Base.Extraction;

namespace Ixbera.Base.Binding
{
    /// <summary>
    /// Base class of all vector properties.
    /// </summary>
    public abstract class PropertyVector<TVector, TScalar>: PropertyComposite<TVector, TScalar>
    {
        private VectorAlignment _Alignment;

        /// <summary>
        /// Gets or sets the user interface alignment of vector components.
        /// </summary>
        [Layout]
        [DisplayName("Alignment")]
        [Description("The UI alignment of vector components.")]
        public VectorAlignment Alignment
        {
            get => _Alignment;
            set => Set(ref _Alignment, value);
        }

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public PropertyVector()
        {
            // Components are laid out in a row by default.
            _Alignment = VectorAlignment.Row;
        }

        #endregion
    }
}
