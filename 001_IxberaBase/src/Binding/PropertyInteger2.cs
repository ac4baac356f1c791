/*
 * Two-component integer vector property whose children, labelled X and Y, are passed to
 * RegisterComponents in the constructor.
 */
using System;
using Ixbera.Base.Math;

namespace Ixbera.Base.Binding
{
    public sealed class PropertyInteger2 : PropertyVector<Integer2, Int64>, IPropertyInteger2
    {
        #region Public Properties

        public IPropertyInteger Component1 { get; }

        public IPropertyInteger Component2 { get; }

        #endregion

        /// <summary>Initializes a new instance of the PropertyInteger2 class.</summary>
        public PropertyInteger2()
        {
            this.Component1 = new PropertyInteger() { Label = "X" };
            this.Component2 = new PropertyInteger() { Label = "Y" };

            // Array order sets the component index, X 0 and Y 1; the casts recover the concrete
            // PropertyInteger type just constructed.
            var components = new PropertyScalar<Int64>[] { (PropertyInteger)Component1, (PropertyInteger)Component2 };
            RegisterComponents(components);
        }
    }
}
