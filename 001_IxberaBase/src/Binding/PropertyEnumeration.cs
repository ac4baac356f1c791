/*
 * Edits a UInt64 value restricted to the members of an enumeration type, keeping Legend set to the
 * current member's name. Setting Type validates the type and moves Value to the smallest member
 * when the current value is not defined. The increment and decrement commands step to the next or
 * previous defined member, wrapping around at the ends, and are enabled or disabled together with
 * Editable.
 */
using System;

namespace Ixbera.Base.Binding
{
    public sealed class PropertyEnumeration : Property<UInt64>, IPropertyEnumeration
    {
        #region Private Properties

        private Type   _type;
        private String _legend;

        #endregion

        #region Public Properties

        /// <summary>Gets and sets the enumeration type.</summary>
        public Type Type
        {
            get => _type;
            set => UpdateType(value);
        }   

        /// <summary>Gets or sets the legend.</summary>
        public String Legend
        {
            get => _legend;
            set => Set(ref _legend, value); 
        }

        #endregion

        #region ICommands

        public ICommand IncrementCommand { get; }

        public ICommand DecrementCommand { get; }

        #endregion

        #region Private Methods

        private void Increment()
        {
            if (Type == null || Type.GetEnumValues().Length == 0)
            {
                return;
            }

            var min   = FindMinValue(Type);
            var max   = FindMaxValue(Type);
            // Example with members 1, 4 and 8: from 4 the loop tries 5, 6 and 7 and stops at 8;
            // from 8 the candidate 9 lies above max, jumps to min 1 and stops there. The loop ends
            // because the early return ensures at least one member exists.
            var value = this.Value + 1;
            
            while (!Type.IsEnumDefined(value))
            {
                if (value < min || max < value)
                {
                    value = min;
                }
                else
                {
                    value++;
                }
            }

            this.Value = value;
        }

        private void Decrement()
        {
            if (Type == null || Type.GetEnumValues().Length == 0)
            {
                return;
            }

            var min   = FindMinValue(Type);
            var max   = FindMaxValue(Type);
            // Subtraction is unchecked by default, so from 0 the candidate wraps to
            // UInt64.MaxValue, which lies above max, and the loop jumps to max.
            var value = this.Value - 1;

            while (!Type.IsEnumDefined(value))
            {
                if (value < min || max < value)
                {
                    value = max;
                }
                else
                {
                    value--;
                }
            }

            this.Value = value;
        }

        private void UpdateType(Type value)
        {
            // Requiring a UInt64 underlying type lets Value go straight to IsEnumDefined, which
            // throws for a value of another integral type. It also lets the enum values be cast to
            // UInt64 in FindMinValue and FindMaxValue.
            if (value == null || !value.IsEnum || value.GetEnumUnderlyingType() != typeof(UInt64) || value.GetEnumValues().Length == 0)
            {
                throw new Exception("Invalid type.");
            }
            else
            {
                // The name is passed explicitly because this call sits in UpdateType, while the
                // other Set calls sit in the setter of the property they change.
                Set(ref _type, value, "Type");
            }

            // An undefined value is replaced by the smallest member, leaving Legend to the
            // ValueChanged handler; otherwise Value does not change, so Legend is refreshed here.
            if (!this.Type.IsEnumDefined(this.Value))
            {
                this.Value = FindMinValue(value);
            }
            else
            {
                this.Legend = this.Type.GetEnumName(this.Value);
            }
        }

        private UInt64 FindMinValue(Type type)
        {
            var values = type.GetEnumValues();
            // Starts at UInt64.MaxValue so the first member replaces it; FindMaxValue mirrors this
            // by starting from 0.
            var value  = UInt64.MaxValue;

            foreach (UInt64 entry in values)
            {
                value = Math.Function.Min(value, entry);
            }

            return value;
        }

        private UInt64 FindMaxValue(Type type)
        {
            var values = type.GetEnumValues();
            var value  = UInt64.MinValue;

            foreach (UInt64 entry in values)
            {
                value = Math.Function.Max(value, entry);
            }

            return value;
        }

        #endregion

        #region Event Handlers

        private void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Editable":
                
                    if (Editable)
                    {
                        IncrementCommand.Enabled = true;
                        DecrementCommand.Enabled = true;
                    }
                    else
                    {
                        IncrementCommand.Enabled = false;
                        DecrementCommand.Enabled = false;
                    }

                    break;
            }
        }

        #endregion

        /// <summary>Initializes a new instance of the PropertyEnumeration class.</summary>
        public PropertyEnumeration()
        {
            _type = null;
            _legend = null;

            IncrementCommand = new Command
            {
                Caption     = Text.Format.Caption("Increment"),
                Description = "Sets the current value to the next enumerator.",
                Glyph       = GlyphType.EnumIncrement,
                Action      = Increment
            };
            DecrementCommand = new Command
            {
                Caption     = Text.Format.Caption("Decrement"),
                Description = "Sets the current value to the previous enumerator.",
                Glyph       = GlyphType.EnumDecrement,
                Action      = Decrement
            };

            // Any value not defined in Type, and any value while Type is null, is coerced to 0.
            Coercion = (value) => Type != null && Type.IsEnum && Type.IsEnumDefined(value) ? value : 0;

            ValueChanged += delegate (object s, ValueChangedArgs<UInt64> e)
            {
                this.Legend = this.Type.GetEnumName(Value);
            };

            PropertyChanged += HandlePropertyChanged;
        }
    }
}
