/*
 * Lets one proxy property edit the same setting on several properties at once. On construction the
 * proxy takes the shared value, or a varying marker when the values differ, and only then is it
 * subscribed, so initialization writes nothing back. After that, a proxy Value change is copied to
 * every property; for a composite proxy only the changed component index is copied, and only to
 * the composite properties. Destroy detaches these handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixbera.Base.Binding
{
    /// <summary>Groups together multiple properties of the same type into a single proxy.</summary>
    public sealed class PropertyGroup
    {
        #region Public Properties

        public IProperty Proxy { get; private set; }

        public IProperty[] Properties { get; private set; }

        #endregion

        #region Public Methods

        public void Destroy()
        {
            UnsubscribeEvents();

            this.Proxy      = null;
            this.Properties = null;
        }

        #endregion

        #region Private Methods

        private void InitializeValues()
        {
            // Each component index is initialized separately, so for vectors (1, 2) and (1, 3) the
            // proxy's X shows 1 while its Y is marked as varying.
            if (this.Proxy is IPropertyComposite composite)
            {
                for (int i = 0; i < composite.Components.Length; i++)
                {
                    var component  = composite.Components[i];
                    // The query is deferred and captures i, so it has to be enumerated within this
                    // iteration; InitializeProxyValue does so before the loop advances.
                    var components = Properties.Where(property => property is IPropertyComposite).Select(property => (property as IPropertyComposite).Components[i]);
                    
                    InitializeProxyValue(component, components);
                }
            }
            else
            {
                InitializeProxyValue(this.Proxy, this.Properties);
            }
        }

        private void SubscribeEvents()
        {
            if (this.Proxy is IPropertyComposite composite)
            {
                foreach (var component in composite.Components)
                {
                    component.PropertyChanged += HandleProxyComponentPropertyChanged;
                }
            }
            else
            {
                this.Proxy.PropertyChanged += HandleProxyPropertyChanged;
            }
        }

        private void UnsubscribeEvents()
        {
            if (this.Proxy is IPropertyComposite composite)
            {
                foreach (var component in composite.Components)
                {
                    component.PropertyChanged -= HandleProxyComponentPropertyChanged;
                }
            }
            else
            {
                this.Proxy.PropertyChanged -= HandleProxyPropertyChanged;
            }
        }

        #endregion

        #region Static Methods

        private static void InitializeProxyValue(IProperty proxy, IEnumerable<IProperty> properties)
        {
            // First throws on an empty sequence, so properties must hold at least one element.
            var first = properties.First();
            var value = first.Get();
            
            // Type is copied before any value is set because the enumeration's Coercion turns
            // every value into 0 while Type is null.
            if (proxy is PropertyEnumeration enumeration)
            {
                if (first is IPropertyEnumeration pe)
                {
                    enumeration.Type = pe.Type;
                }
            }

            foreach (var property in properties)
            {
                // At the first mismatch the proxy gets a marker instead of a value and the method
                // returns; proxy kinds other than the three listed just keep the value they had.
                if (object.Equals(value, property.Get()) == false)
                {
                    if (proxy is IPropertyScalar scalar)
                    {
                        scalar.Input = "≠";
                    }
                    else if (proxy is IPropertyString text)
                    {
                        text.Set("*varying values*");
                    }
                    else if (proxy is IPropertyEnumeration entry)
                    {
                        entry.Legend = "*varying values*";
                    }

                    return;
                }
            }

            proxy.Set(value);
        }

        #endregion

        #region Event Handlers

        private void HandleProxyPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                foreach (var property in this.Properties)
                {
                    // Every property receives the proxy's current value, including those whose
                    // value already matched.
                    property.Set(this.Proxy.Get());
                }
            }
        }

        private void HandleProxyComponentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                if (this.Proxy is IPropertyComposite composite)
                {
                    for (int i = 0; i < composite.Components.Length; i++)
                    {
                        // Only the changed component index is written, so editing Y leaves each
                        // property's own X untouched; non-composite properties are skipped.
                        if (sender == composite.Components[i])
                        {
                            foreach (var property in this.Properties)
                            {
                                if (property is IPropertyComposite target)
                                {
                                    target.Components[i].Set(composite.Components[i].Get());
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        public PropertyGroup(IProperty proxy, IProperty[] properties)
        {
            this.Proxy      = proxy;
            this.Properties = properties;

            InitializeValues();
            SubscribeEvents();
        }
    }
}
