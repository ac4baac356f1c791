/*
 * Integer 2x2 matrix property built from four unlabelled integer children, one per entry, which
 * are passed to RegisterComponents in the constructor.
 */
using System;
using Ixbera.Base.Math;

namespace Ixbera.Base.Binding
{
    public sealed class PropertyInteger2x2 : PropertyMatrix<Integer2x2, Int64>, IPropertyInteger2x2
    {
        #region Public Properties

        public IPropertyInteger Component11 { get; }

        public IPropertyInteger Component12 { get; }

        public IPropertyInteger Component21 { get; }

        public IPropertyInteger Component22 { get; }

        #endregion

        /// <summary>Initializes a new instance of the PropertyInteger2x2 class.</summary>
        public PropertyInteger2x2()
        {
            this.Component11 = new PropertyInteger();
            this.Component12 = new PropertyInteger();
            this.Component21 = new PropertyInteger();
            this.Component22 = new PropertyInteger();

            // Array position is the component index given to Composite.Component, so entries 11,
            // 12, 21 and 22 become indices 0 to 3 in that order; the casts recover the concrete
            // PropertyInteger type.
            var components = new PropertyScalar<Int64>[] { (PropertyInteger)Component11, (PropertyInteger)Component12, (PropertyInteger)Component21, (PropertyInteger)Component22 };

            RegisterComponents(components);
        }
    }
}
