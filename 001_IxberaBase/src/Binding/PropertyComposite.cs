/*
 * Keeps a composite numeric value and an array of scalar child properties in step, one child per
 * component index. A derived constructor calls RegisterComponents, which seeds each child from the
 * composite's settings and value and then subscribes to both sides. Changes to the composite's
 * Value, Precision, Unit, Mutable or Editable are pushed to every child, and a child's new Value
 * rebuilds the composite from that child plus the composite's other components. Both directions
 * take the same LegacyFeedbackGuard lock on this instance.
 */
using System;
using Ixbera.Base.Math;

namespace Ixbera.Base.Binding
{
    public abstract class PropertyComposite<TComposite, TScalar> : PropertyNumeric<TComposite>, IPropertyComposite<TComposite, TScalar>
    {
        #region Public Properties

        public IProperty[] Components => ScalarComponents;

        /// <summary>
        /// Assigned by RegisterComponents; the Increment and Decrement setters and both handlers
        /// index it, so it must be set before any of them run.
        /// </summary>
        public PropertyScalar<TScalar>[] ScalarComponents { get; set; }

        public Func<TScalar, TScalar> Increment
        {
            // Write-only: the function is handed to each registered child rather than kept here,
            // so children registered later do not receive it.
            set => SetIncrement(value);
        }

        public Func<TScalar, TScalar> Decrement
        {
            set => SetDecrement(value);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The passed array itself is stored, and array position i is the index given to
        /// Composite.Component. Children are seeded before the handlers are attached, so the
        /// seeding assignments raise no callbacks into this class.
        /// </summary>
        protected void RegisterComponents(params PropertyScalar<TScalar>[] components)
        {
            this.ScalarComponents = components;

            for (int i = 0; i < ScalarComponents.Length; i++)
            {
                ScalarComponents[i].Mutable   = Mutable;
                ScalarComponents[i].Editable  = Editable;
                ScalarComponents[i].Precision = Precision;
                ScalarComponents[i].Unit      = Unit;
                ScalarComponents[i].Value     = (TScalar)Composite.Component(Value, (uint)i);

                ScalarComponents[i].PropertyChanged += HandleComponentPropertyChanged;
            }

            PropertyChanged += HandlePropertyChanged;
        }

        #endregion

        #region Private Methods

        private void SetIncrement(Func<TScalar, TScalar> func)
        {
            foreach (var component in ScalarComponents)
            {
                component.Increment = func;
            }
        }

        private void SetDecrement(Func<TScalar, TScalar> func)
        {
            foreach (var component in ScalarComponents)
            {
                component.Decrement = func;
            }
        }

        private void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // When Lock refuses, the handler returns without Unlock; if the other handler holds
            // the lock, a composite change it raised stops here instead of being pushed back to
            // the children.
            if (!LegacyFeedbackGuard.Lock(this)) return;

            switch (e.PropertyName)
            {
                case "Precision":

                    for (int i = 0; i < ScalarComponents.Length; i++)
                    {
                        ScalarComponents[i].Precision = Precision;
                    }

                    break;

                case "Unit":

                    for (int i = 0; i < ScalarComponents.Length; i++)
                    {
                        ScalarComponents[i].Unit = Unit;
                    }

                    break;

                case "Mutable":

                    for (int i = 0; i < ScalarComponents.Length; i++)
                    {
                        ScalarComponents[i].Mutable = Mutable;
                    }

                    break;

                case "Editable":

                    for (int i = 0; i < ScalarComponents.Length; i++)
                    {
                        ScalarComponents[i].Editable = Editable;
                    }

                    break;

                case "Value":

                    for (int i = 0; i < ScalarComponents.Length; i++)
                    {
                        ScalarComponents[i].Value = (TScalar)Composite.Component(Value, (uint)i);
                    }

                    break;
            }

            LegacyFeedbackGuard.Unlock(this);
        }

        private void HandleComponentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!LegacyFeedbackGuard.Lock(this)) return;

            if (e.PropertyName == "Value")
            {
                // Example: composite (1, 2) and the child at index 1 changes to 5: data becomes
                // [1, 5], taking the sender's new value and the composite's index 0, and Value
                // becomes (1, 5).
                var data = new object[ScalarComponents.Length];

                for (int i = 0; i < data.Length; i++)
                {
                    if (sender == ScalarComponents[i])
                    {
                        data[i] = ScalarComponents[i].Value;
                    }
                    else
                    {
                        data[i] = Composite.Component(Value, (uint)i);
                    }
                }

                Value = (TComposite)Composite.Create<TComposite, TScalar>(data);
            }

            // On a Focused change every child is reloaded from the composite, overwriting any
            // child value that differs from it.
            if (e.PropertyName == "Focused")
            {
                for (int i = 0; i < ScalarComponents.Length; i++)
                {
                    ScalarComponents[i].Value = (TScalar)Composite.Component(Value, (uint)i);
                }
            }

            LegacyFeedbackGuard.Unlock(this);
        }

        #endregion
    }
}
