/*
 * Three-component integer vector property with children labelled X, Y and Z, which are passed to
 * RegisterComponents once constructed.
 */
using System;
using Ixbera.Base.Math;

namespace Ixbera.Base.Binding
{
    public sealed class PropertyInteger3 : PropertyVector<Integer3, Int64>, IPropertyInteger3
    {
        #region Public Properties

        public IPropertyInteger Component1 { get; }

        public IPropertyInteger Component2 { get; }

        public IPropertyInteger Component3 { get; }

        #endregion

        /// <summary>Initializes a new instance of the PropertyInteger3 class.</summary>
        public PropertyInteger3()
        {
            this.Component1 = new PropertyInteger() { Label = "X" };
            this.Component2 = new PropertyInteger() { Label = "Y" };
            this.Component3 = new PropertyInteger() { Label = "Z" };

            // Array order fixes the component index, X 0, Y 1 and Z 2; each cast holds because the
            // fields were just assigned PropertyInteger instances.
            var components = new PropertyScalar<Int64>[] { (PropertyInteger)Component1, (PropertyInteger)Component2, (PropertyInteger)Component3 };
            RegisterComponents(components);
        }
    }
}
