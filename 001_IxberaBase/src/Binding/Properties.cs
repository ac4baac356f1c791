/*
 * Bindable value properties: a generic base stores one value with mutability, optional coercion,
 * before-and-after change events and an optional two-way link to another property of the same
 * type. Two composite properties build on it. One splits an aligned box into min, max, center and
 * size vectors, and the other splits a color into four real channels. Sub-property edits rebuild
 * the whole value, and whole-value changes are pushed back into the sub-properties. These paths
 * re-enter each other through PropertyChanged, so each composite handler runs only when
 * LegacyFeedbackGuard.Lock on the composite succeeds.
 */
using System;
using System.ComponentModel;

namespace Ixbera.Base.Binding
{
    public abstract class Property<TValue> : Feature, IProperty<TValue>
    {
        #region Events

        private ValueExpiredHandler<TValue> _valueExpired;

        public event ValueExpiredHandler<TValue> ValueExpired
        {
            add { _valueExpired += value; }
            remove { _valueExpired -= value; }
        }

        private ValueChangedHandler<TValue> _valueChanged;

        public event ValueChangedHandler<TValue> ValueChanged
        {
            add { _valueChanged += value; }
            remove { _valueChanged -= value; }
        }

        #endregion

        #region Fields

        private TValue _value;
        private bool _mutable;
        private bool _editable;
        private PersistenceMode _persistence;
        private IProperty<TValue> _source;

        #endregion

        #region IProperty<T>

        /// <summary>
        /// Applied to every incoming value before comparison, including values pulled from Source;
        /// null means values are stored as given.
        /// </summary>
        public Func<TValue, TValue> Coercion { get; set; }

        public TValue Value
        {
            get
            {
                return _value;
            }

            set
            {
                // An immutable property silently ignores writes, including updates coming from its
                // Source.
                if (Mutable)
                {
                    TValue coerced = (Coercion == null) ? value : Coercion(value);

                    // Equal values after coercion raise nothing, so writing the same value twice
                    // does not echo through linked properties.
                    if (!ValueEquals(_value, coerced))
                    {
                        ValueExpiredArgs<TValue> e0 = new ValueExpiredArgs<TValue>(_value, coerced);
                        ValueChangedArgs<TValue> e1 = new ValueChangedArgs<TValue>(_value, coerced);

                        // Order matters to listeners: ValueExpired sees the old value still
                        // stored, PropertyChanged follows the store, the linked source is updated,
                        // and ValueChanged comes last.
                        RaiseValueExpired(e0);
                        Set(ref _value, coerced, "Value");
                        UpdateSource();
                        RaiseValueChanged(e1);
                    }
                }
            }
        }

        public bool Mutable
        {
            get { return _mutable; }
            set { Set(ref _mutable, value); }
        }

        public bool Editable
        {
            get { return _editable; }
            set { Set(ref _editable, value); }
        }

        public PersistenceMode Persistence
        {
            get { return _persistence; }
            set { Set(ref _persistence, value); }
        }

        public IProperty<TValue> Source
        {
            get { return _source; }
            set
            {
                if (ReferenceEquals(value, this))
                    throw new ArgumentException();

                // Walks the new source's chain and rejects the link if it leads back here.
                // Example: with B.Source = A, setting A.Source = B finds that B.Source is A and
                // throws, so a cycle of sources cannot form.
                for (IProperty<TValue> item = value; item != null; item = item.Source)
                    if (ReferenceEquals(item.Source, this))
                        throw new ArgumentException();

                // The old source's handler is removed first so a dropped source no longer drives
                // this value.
                if (_source != null)
                    _source.ValueChanged -= HandleSourceValueChanged;

                _source = value;

                if (value != null)
                {
                    _source.ValueChanged += HandleSourceValueChanged;
                    // Linking pulls the source's value through the setter; when that changes this
                    // value, UpdateSource writes it back, so a coerced result is also stored in
                    // the source.
                    Value = _source.Value;
                }
            }
        }

        public void Set(object value)
        {
            // The cast throws for a mismatched type, and a null for a value-type TValue fails to
            // unbox.
            Value = (TValue)value;
        }

        public object Get()
        {
            return Value;
        }

        #endregion

        #region Modification

        /// <summary>
        /// Decides whether a write counts as a change; subclasses can override it to compare in
        /// their own way.
        /// </summary>
        protected virtual bool ValueEquals(TValue v1, TValue v2)
        {
            return Equals(v1, v2);
        }

        private void UpdateSource()
        {
            if (Source != null)
            {
                // The handler is detached around the write so the source's ValueChanged does not
                // call back into this property's Value setter.
                Source.ValueChanged -= HandleSourceValueChanged;
                Source.Value = Value;
                Source.ValueChanged += HandleSourceValueChanged;
            }
        }

        #endregion

        #region Events

        private void RaiseValueExpired(ValueExpiredArgs<TValue> e)
        {
            if (_valueExpired != null)
                _valueExpired(this, e);
        }

        private void RaiseValueChanged(ValueChangedArgs<TValue> e)
        {
            if (_valueChanged != null)
                _valueChanged(this, e);
        }

        #endregion

        #region Event Handling

        private void HandleSourceValueChanged(object sender, ValueChangedArgs<TValue> e)
        {
            // Pulls the source's new value through the normal setter, so coercion, Mutable and the
            // equality check all apply.
            Value = e.CurrentValue;
        }

        #endregion

        #region Construction

        public Property()
            : base()
        {
            _valueChanged = null;

            // Values start at default(TValue), mutable and editable, with no source.
            _value = default;
            _mutable = true;
            _editable = true;
            _source = null;
        }

        #endregion
    }

    /// <summary>
    /// Aligned box whose value is also exposed as four 3-vector sub-properties: min, max, center
    /// and size. Min and max edits rebuild the box from those two, and center and size edits
    /// rebuild it with FromCenterSize. Each path then refreshes the other pair itself, since the
    /// box's own change notification is blocked by the held lock.
    /// </summary>
    public sealed class PropertyAlignedBox : Property<Math.AlignedBox>, IPropertyAlignedBox
    {
        #region IPropertyAlignedBox

        public IPropertyReal3 MinComponentProperty { get; private set; }

        public IPropertyReal3 MaxComponentProperty { get; private set; }

        public IPropertyReal3 CenterComponentProperty { get; private set; }

        public IPropertyReal3 SizeComponentProperty { get; private set; }

        #endregion

        #region Event Handling

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Lock fails while a sub-property handler is running, so the box's own notifications
            // during a rebuild do not rewrite the sub-properties being edited.
            if (LegacyFeedbackGuard.Lock(this))
            {
                if (e.PropertyName == nameof(Mutable))
                {
                    // The casts to PropertyReal3 reach the concrete setters; the constructor
                    // creates all four as PropertyReal3, so these checks pass.
                    if (MinComponentProperty is PropertyReal3 min)
                        if (MaxComponentProperty is PropertyReal3 max)
                            if (CenterComponentProperty is PropertyReal3 center)
                                if (SizeComponentProperty is PropertyReal3 size)
                                {
                                    min.Mutable = Mutable;
                                    max.Mutable = Mutable;
                                    center.Mutable = Mutable;
                                    size.Mutable = Mutable;
                                }
                }

                if (e.PropertyName == nameof(Editable))
                {
                    if (MinComponentProperty is PropertyReal3 min)
                        if (MaxComponentProperty is PropertyReal3 max)
                            if (CenterComponentProperty is PropertyReal3 center)
                                if (SizeComponentProperty is PropertyReal3 size)
                                {
                                    min.Editable = Editable;
                                    max.Editable = Editable;
                                    center.Editable = Editable;
                                    size.Editable = Editable;
                                }
                }

                if (e.PropertyName == nameof(Value))
                {
                    // A whole-box change rewrites all four vectors; their notifications reach the
                    // component handlers but are ignored because this handler holds the lock.
                    if (MinComponentProperty is PropertyReal3 min)
                        if (MaxComponentProperty is PropertyReal3 max)
                            if (CenterComponentProperty is PropertyReal3 center)
                                if (SizeComponentProperty is PropertyReal3 size)
                                {
                                    min.Value = Value.Min;
                                    max.Value = Value.Max;
                                    center.Value = Value.Center;
                                    size.Value = Value.Size;
                                }
                }

                LegacyFeedbackGuard.Unlock(this);
            }
        }

        private void HandleMinMaxPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (LegacyFeedbackGuard.Lock(this))
            {
                if (e.PropertyName == nameof(Value))
                {
                    // Both corners come from the sub-properties, so the new box combines whichever
                    // of min or max just changed with the other's current value.
                    Value = new Math.AlignedBox(MinComponentProperty.Value, MaxComponentProperty.Value);

                    // The Value write above raised the box's PropertyChanged while the lock was
                    // held, so HandlePropertyChanged skipped it; center and size are updated here
                    // instead.
                    if (CenterComponentProperty is PropertyReal3 center)
                        if (SizeComponentProperty is PropertyReal3 size)
                        {
                            center.Value = Value.Center;
                            size.Value = Value.Size;
                        }
                }

                if (e.PropertyName == nameof(Focused))
                {
                    // A focus change on min or max rewrites both from the box, so the fields show
                    // the box's current corners again.
                    if (MinComponentProperty is PropertyReal3 min)
                        if (MaxComponentProperty is PropertyReal3 max)
                        {
                            min.Value = Value.Min;
                            max.Value = Value.Max;
                        }
                }

                LegacyFeedbackGuard.Unlock(this);
            }
        }

        private void HandleCenterSizePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (LegacyFeedbackGuard.Lock(this))
            {
                if (e.PropertyName == nameof(Value))
                {
                    // Same pattern as the min and max path, with the box built from center and
                    // size and the corners refreshed afterwards.
                    Value = Math.AlignedBox.FromCenterSize(CenterComponentProperty.Value, SizeComponentProperty.Value);

                    if (MinComponentProperty is PropertyReal3 min)
                        if (MaxComponentProperty is PropertyReal3 max)
                        {
                            min.Value = Value.Min;
                            max.Value = Value.Max;
                        }
                }

                if (e.PropertyName == nameof(Focused))
                {
                    if (CenterComponentProperty is PropertyReal3 center)
                        if (SizeComponentProperty is PropertyReal3 size)
                        {
                            center.Value = Value.Center;
                            size.Value = Value.Size;
                        }
                }

                LegacyFeedbackGuard.Unlock(this);
            }
        }

        #endregion

        #region Construction

        public PropertyAlignedBox()
        {
            // Sub-properties start from the default box and show two decimals in a column layout.
            MinComponentProperty = new PropertyReal3() { Caption = "Min", Value = Value.Min, Precision = 2, Alignment = VectorAlignment.Column };
            MaxComponentProperty = new PropertyReal3() { Caption = "Max", Value = Value.Max, Precision = 2, Alignment = VectorAlignment.Column };

            CenterComponentProperty = new PropertyReal3() { Caption = "Center", Value = Value.Center, Precision = 2, Alignment = VectorAlignment.Column };
            SizeComponentProperty = new PropertyReal3() { Caption = "Size", Value = Value.Size, Precision = 2, Alignment = VectorAlignment.Column };

            // Handlers are attached only after all four sub-properties are initialised, so their
            // initial values raise nothing here.
            PropertyChanged += HandlePropertyChanged;

            MinComponentProperty.PropertyChanged += HandleMinMaxPropertyChanged;
            MaxComponentProperty.PropertyChanged += HandleMinMaxPropertyChanged;
            CenterComponentProperty.PropertyChanged += HandleCenterSizePropertyChanged;
            SizeComponentProperty.PropertyChanged += HandleCenterSizePropertyChanged;
        }

        #endregion
    }

    /// <summary>
    /// Color whose value is also exposed as four real channel properties, R, G, B and A, kept in
    /// sync both ways under the same lock scheme as PropertyAlignedBox.
    /// </summary>
    public sealed class PropertyColor : Property<Color>, IPropertyColor
    {
        #region IPropertyColor

        public IPropertyReal ComponentR { get; private set; }

        public IPropertyReal ComponentG { get; private set; }

        public IPropertyReal ComponentB { get; private set; }

        public IPropertyReal ComponentA { get; private set; }

        #endregion

        #region Event Handling

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (LegacyFeedbackGuard.Lock(this))
            {
                // Mutable and Value are forwarded to the channels here; each channel takes the
                // float form of its component, such as Rf.
                if (ComponentR is PropertyReal red)
                    if (ComponentG is PropertyReal green)
                        if (ComponentB is PropertyReal blue)
                            if (ComponentA is PropertyReal alpha)
                            {
                                if (e.PropertyName == nameof(Mutable))
                                {
                                    red.Mutable = Mutable;
                                    green.Mutable = Mutable;
                                    blue.Mutable = Mutable;
                                    alpha.Mutable = Mutable;
                                }

                                if (e.PropertyName == nameof(Value))
                                {
                                    red.Value = Value.Rf;
                                    green.Value = Value.Gf;
                                    blue.Value = Value.Bf;
                                    alpha.Value = Value.Af;
                                }
                            }

                LegacyFeedbackGuard.Unlock(this);
            }
        }

        private void HandleComponentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (LegacyFeedbackGuard.Lock(this))
            {
                if (ComponentR is PropertyReal red)
                    if (ComponentG is PropertyReal green)
                        if (ComponentB is PropertyReal blue)
                            if (ComponentA is PropertyReal alpha)
                            {
                                if (e.PropertyName == nameof(Value))
                                {
                                    // Rebuilds the color from all four channels' current values;
                                    // the resulting color notification is ignored under the lock,
                                    // so the channels are not rewritten from it.
                                    Value = new Color(ComponentR.Value, ComponentG.Value, ComponentB.Value, ComponentA.Value);
                                }

                                if (e.PropertyName == nameof(Focused))
                                {
                                    // When any channel's Focused changes, all four are reset from
                                    // the color, so they show its current channel values.
                                    red.Value = Value.Rf;
                                    green.Value = Value.Gf;
                                    blue.Value = Value.Bf;
                                    alpha.Value = Value.Af;
                                }
                            }

                LegacyFeedbackGuard.Unlock(this);
            }
        }

        #endregion

        #region Construction

        public PropertyColor()
        {
            // Channels start from the default color, with two decimals.
            ComponentR = new PropertyReal() { Label = "R", Value = Value.Rf, Precision = 2 };
            ComponentG = new PropertyReal() { Label = "G", Value = Value.Gf, Precision = 2 };
            ComponentB = new PropertyReal() { Label = "B", Value = Value.Bf, Precision = 2 };
            ComponentA = new PropertyReal() { Label = "A", Value = Value.Af, Precision = 2 };

            PropertyChanged += HandlePropertyChanged;

            ComponentR.PropertyChanged += HandleComponentPropertyChanged;
            ComponentG.PropertyChanged += HandleComponentPropertyChanged;
            ComponentB.PropertyChanged += HandleComponentPropertyChanged;
            ComponentA.PropertyChanged += HandleComponentPropertyChanged;
        }

        #endregion
    }
}
