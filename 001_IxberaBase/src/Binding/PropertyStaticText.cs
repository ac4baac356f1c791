using System.Diagnostics.CodeAnalysis;
using Ixbera.Base.Extraction;

namespace Ixbera.Base.Binding
{
    /// <summary>
    /// Stores a constant, read-only string.
    /// </summary>
    public sealed class PropertyStaticText: Property<string>
    {
        private Color _tint;
        private TextAlignment _alignment;

        /// <summary>
        /// Gets or sets the color of the foreground text.
        /// </summary>
        [Appearance]
        [DisplayName("Tint")]
        [Description("The color of the foreground text.")]
        public Color Tint
        {
            get => _tint;
            set => Set(ref _tint, value);
        }

        /// <summary>
        /// Gets or sets a value indicating the alignment of the foreground text.
        /// </summary>
        [Appearance]
        [DisplayName("Text Alignment")]
        [Description("the alignment of the foreground text.")]
        public TextAlignment Alignment
        {
            get => _alignment;
            set => Set(ref _alignment, value);
        }

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public PropertyStaticText()
        {
            // The default tint is a light grey with full alpha, and text is centred.
            _tint = new Color(232, 232, 232, 255);
            _alignment = TextAlignment.Center;
        }

        #endregion
    }
}
