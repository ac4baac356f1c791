using System;
using System.Diagnostics.CodeAnalysis;

namespace Ixbera.Base.Binding
{
   /// <summary>
   /// Defines the data associated with value expiration events.
   /// </summary>
   public sealed class ValueExpiredArgs<TValue>: EventArgs
   {
      /// <summary>
      /// Both values are captured when the object is built and cannot change afterwards.
      /// </summary>
      private readonly TValue _currentValue;
      private readonly TValue _futureValue;

      /// <summary>
      /// The current value before expiration.
      /// </summary>
      public TValue CurrentValue => _currentValue;

      /// <summary>
      /// The future value when the <see cref="IProperty"/> expires.
      /// </summary>
      public TValue FutureValue => _futureValue;

      #region Constructor

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="currentValue">The value before the value change event.</param>
      /// <param name="futureValue">The value after the value change event.</param>
      public ValueExpiredArgs(TValue currentValue, TValue futureValue)
      {
         // The currentValue parameter holds the value before expiry, and futureValue the value it
         // will take.
         _currentValue = currentValue;
         _futureValue = futureValue;
      }

      #endregion
   }
}
