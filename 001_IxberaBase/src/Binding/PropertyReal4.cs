using System.Diagnostics.CodeAnalysis;
using Ixbera.Base.Math;
using Ixbera.Base.Extraction;

namespace Ixbera.Base.Binding
{
    /// <summary>
    /// Represents a 4-dimensional property with <see cref="Real"/> component type.
    /// </summary>
    public sealed class PropertyReal4: PropertyVector<Real4, double>, IPropertyReal4
    {
        /// <summary>
        /// Gets the first component of the vector.
        /// </summary>
        public IPropertyReal Component1 { get; }

        /// <summary>
        /// Gets the second component of the vector.
        /// </summary>
        public IPropertyReal Component2 { get; }

        /// <summary>
        /// Gets the third component of the vector.
        /// </summary>
        public IPropertyReal Component3 { get; }

        /// <summary>
        /// Gets the fourth component of the vector.
        /// </summary>
        public IPropertyReal Component4 { get; }

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public PropertyReal4()
        {
            // Each component gets its own scalar property labelled with its axis name, so the
            // interface can show and edit X, Y, Z and W separately.
            Component1 = new PropertyReal() { Label = "X" };
            Component2 = new PropertyReal() { Label = "Y" };
            Component3 = new PropertyReal() { Label = "Z" };
            Component4 = new PropertyReal() { Label = "W" };
            // The array order X, Y, Z, W is the order handed to RegisterComponents, so reordering
            // it changes which component maps to which vector slot.
            PropertyScalar<double>[] components = new PropertyReal[] { (PropertyReal)Component1, (PropertyReal)Component2, (PropertyReal)Component3, (PropertyReal)Component4 };
            RegisterComponents(components);
        }

        #endregion
    }
}
