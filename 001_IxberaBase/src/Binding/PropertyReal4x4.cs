using System.Diagnostics.CodeAnalysis;
using Ixbera.Base.Math;
using Ixbera.Base.Extraction;

namespace Ixbera.Base.Binding
{
    /// <summary>
    /// Represents a 4x4 property with <see cref="Real"/> component type.
    /// </summary>
    public sealed class PropertyReal4x4: PropertyMatrix<Real4x4, double>, IPropertyReal4x4
    {
        /// <summary>
        /// Gets the R1C1 component of the matrix.
        /// </summary>
        public IPropertyReal Component11 { get; }

        /// <summary>
        /// Gets the R2C1 component of the matrix.
        /// </summary>
        public IPropertyReal Component12 { get; }

        /// <summary>
        /// Gets the R3C1 component of the matrix.
        /// </summary>
        public IPropertyReal Component13 { get; }

        /// <summary>
        /// Gets the R4C1 component of the matrix.
        /// </summary>
        public IPropertyReal Component14 { get; }

        /// <summary>
        /// Gets the R1C2 component of the matrix.
        /// </summary>
        public IPropertyReal Component21 { get; }

        /// <summary>
        /// Gets the R2C2 component of the matrix.
        /// </summary>
        public IPropertyReal Component22 { get; }

        /// <summary>
        /// Gets the R3C2 component of the matrix.
        /// </summary>
        public IPropertyReal Component23 { get; }

        /// <summary>
        /// Gets the R4C2 component of the matrix.
        /// </summary>
        public IPropertyReal Component24 { get; }

        /// <summary>
        /// Gets the R1C3 component of the matrix.
        /// </summary>
        public IPropertyReal Component31 { get; }

        /// <summary>
        /// Gets the R2C3 component of the matrix.
        /// </summary>
        public IPropertyReal Component32 { get; }

        /// <summary>
        /// Gets the R3C3 component of the matrix.
        /// </summary>
        public IPropertyReal Component33 { get; }

        /// <summary>
        /// Gets the R4C3 component of the matrix.
        /// </summary>
        public IPropertyReal Component34 { get; }

        /// <summary>
        /// Gets the R1C4 component of the matrix.
        /// </summary>
        public IPropertyReal Component41 { get; }

        /// <summary>
        /// Gets the R2C4 component of the matrix.
        /// </summary>
        public IPropertyReal Component42 { get; }

        /// <summary>
        /// Gets the R3C4 component of the matrix.
        /// </summary>
        public IPropertyReal Component43 { get; }

        /// <summary>
        /// Gets the R4C4 component of the matrix.
        /// </summary>
        public IPropertyReal Component44 { get; }

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public PropertyReal4x4()
        {
            // The sixteen components carry no label, unlike the vector components, which are
            // labelled by axis.
            Component11 = new PropertyReal();
            Component12 = new PropertyReal();
            Component13 = new PropertyReal();
            Component14 = new PropertyReal();
            Component21 = new PropertyReal();
            Component22 = new PropertyReal();
            Component23 = new PropertyReal();
            Component24 = new PropertyReal();
            Component31 = new PropertyReal();
            Component32 = new PropertyReal();
            Component33 = new PropertyReal();
            Component34 = new PropertyReal();
            Component41 = new PropertyReal();
            Component42 = new PropertyReal();
            Component43 = new PropertyReal();
            Component44 = new PropertyReal();
            // The array is in column order, four entries per column: Component11..14 are rows 1..4
            // of column 1 according to the property docs. RegisterComponents receives this order,
            // so regrouping the list by row would transpose the mapping.
            PropertyScalar<double>[] components = new PropertyReal[] { (PropertyReal)Component11, (PropertyReal)Component12, (PropertyReal)Component13, (PropertyReal)Component14, (PropertyReal)Component21, (PropertyReal)Component22, (PropertyReal)Component23, (PropertyReal)Component24, (PropertyReal)Component31, (PropertyReal)Component32, (PropertyReal)Component33, (PropertyReal)Component34, (PropertyReal)Component41, (PropertyReal)Component42, (PropertyReal)Component43, (PropertyReal)Component44 };
            RegisterComponents(components);
        }

        #endregion
    }
}
