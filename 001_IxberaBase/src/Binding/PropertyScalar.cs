using System;
using System.Diagnostics.CodeAnalysis;
using Ixbera.Base.Math;
using Ixbera.Base.Extraction;

namespace Ixbera.Base.Binding
{
   /// <summary>
   /// Base class of all scalar properties.
   /// </summary>
   public abstract class PropertyScalar<TValue>: PropertyNumeric<TValue>, IPropertyScalar
   {
      private string _label;
      private string _input;
      private bool _parsed;

      #region IPropertyScalar

      /// <inheritdoc/>
      public string Label
      {
         get => _label; set => Set(ref _label, value);
      }

      /// <inheritdoc/>
      public string Input
      {
         get => _input;
         set => Set(ref _input, value);
      }

      /// <inheritdoc/>
      public bool Parsed
      {
         get => _parsed;
         protected set => Set(ref _parsed, value);
      }

      /// <inheritdoc/>
      public Func<TValue, TValue> Increment { get; set; }

      /// <inheritdoc/>
      public Func<TValue, TValue> Decrement { get; set; }

      /// <inheritdoc/>
      public void Increase()
      {
         if (Increment != null && Editable)
         {
            Value = Increment(Value);
         }
      }

      /// <inheritdoc/>
      public void Decrease()
      {
         if (Decrement != null && Editable)
         {
            Value = Decrement(Value);
         }
      }

      #endregion

      #region Protected methods

      /// <summary>
      /// Tries to parse the specified text string as a value and returns true if successful or false otherwise.
      /// </summary>
      /// <param name="text">The text to parse.</param>
      /// <param name="value">The parsed value if successful.</param>
      /// <returns>True if parsing is successful or false otherwise.</returns>
      protected abstract bool TryParse(string text, out TValue value);

      /// <summary>
      /// Computes the string representation of a value.
      /// </summary>
      /// <param name="value">The value to format.</param>
      protected abstract string ToString(TValue value);

      #endregion

      #region Aggregation

      /// <summary>
      /// Handles 'PropertyChanged' events of self.
      /// </summary>
      private void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
         // The guard stops re-entry while this handler writes Input, Value or Parsed, since each
         // write raises PropertyChanged and would call back into this handler. A second event
         // arriving while the lock is held is ignored rather than handled.
         if (LegacyFeedbackGuard.Lock(this))
         {
            #region Input

            if (e.PropertyName == nameof(Input))
            {
               // The "≠" marker is accepted as parsed without touching Value, so Value keeps its
               // current content.
               if (Input == "≠")
               {
                  Parsed = true;
               }
               else
               {
                  if (TryParse(Input, out TValue value))
                  {
                     Value = value;
                     Parsed = true;
                  }
                  else
                  {
                     // On a parse failure Value is left unchanged and only Parsed drops to false,
                     // so the text the user typed stays visible.
                     Parsed = false;
                  }
               }
            }

            #endregion

            #region Value

            else if (e.PropertyName == nameof(Value))
            {
               // A new value, a change of precision or loss of focus rewrites Input from Value,
               // which discards any unparsed text.
               Input = ToString(Value);
               Parsed = true;
            }

            #endregion

            #region Precision

            else if (e.PropertyName == nameof(Precision))
            {
               Input = ToString(Value);
               Parsed = true;
            }

            #endregion

            #region Focused
            else if (e.PropertyName == nameof(Focused))
            {
               // While the field has focus the text is left alone so that typing is not
               // overwritten; it is normalised only once focus leaves.
               if (!Focused)
               {
                  Input = ToString(Value);
                  Parsed = true;
               }
            }

            #endregion

            // Unlock runs only when Lock succeeded; an exception thrown inside this block would
            // skip it.
            LegacyFeedbackGuard.Unlock(this);
         }
      }

      #endregion

      #region Constructor

      /// <summary>
      /// Constructor.
      /// </summary>
      public PropertyScalar()
      {
         _label = string.Empty;
         // Input starts out as the formatted default value, and Parsed starts true so that the
         // text and value agree.
         _input = ToString(Value);
         _parsed = true;
         // The handler subscribes to the object's own events, keeping Input, Value and Parsed in
         // step.
         PropertyChanged += HandlePropertyChanged;
      }

      #endregion
   }
}
