using System;
using System.Diagnostics.CodeAnalysis;

namespace Ixbera.Base.Binding
{
    /// <summary>
    /// Defines the data associated with <see cref="ValueChangedHandler{TValue}"/> events.
    /// </summary>
    public sealed class ValueChangedArgs<TValue>: EventArgs
    {
        /// <summary>
        /// These fields are readonly, so the pair recorded at the time of the change cannot be
        /// altered afterwards.
        /// </summary>
        private readonly TValue _previousValue;
        private readonly TValue _currentValue;

        /// <summary>
        /// Gets the value before the value change event.
        /// </summary>
        public TValue PreviousValue => _previousValue;

        /// <summary>
        /// Gets the value after the value change event.
        /// </summary>
        public TValue CurrentValue => _currentValue;

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="previousValue">The value before the change.</param>
        /// <param name="currentValue">The value after the change.</param>
        public ValueChangedArgs(TValue previousValue, TValue currentValue)
        {
            // Both values are passed in by the caller; no check is made that they differ.
            _previousValue = previousValue;
            _currentValue = currentValue;
        }

        #endregion
    }
}
