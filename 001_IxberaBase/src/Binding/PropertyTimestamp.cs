/*
 * Stores a Timestamp and keeps a display string beside it: each change of Value sets Text to the
 * value's long string form. Text starts empty and stays empty until the first change of Value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using Ixbera.Base.Extraction;
using DisplayNameAttribute = Ixbera.Base.Extraction.DisplayNameAttribute;
using DescriptionAttribute = Ixbera.Base.Extraction.DescriptionAttribute;
using Ixbera.Base.Runtime;
using Ixbera.Base.Text;

namespace Ixbera.Base.Binding
{
   /// <summary>
   /// Stores an absolute date and time.
   /// </summary>
   [Serializable]
   public sealed class PropertyTimestamp: Property<Timestamp>, IPropertyTimestamp
   {
      private string _Text;

      /// <summary>
      /// Gets or sets the textual representation of the timestamp.
      /// </summary>
      [Appearance]
      [DisplayName("Text")]
      [Description("The textual representation of the timestamp.")]
      public string Text
      {
         get => _Text;
         set => Set(ref _Text, value);
      }

      #region Aggregation

      private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Setting Text raises PropertyChanged again and re-enters this handler. That nested call
         // passes through the same guard and names Text, not Value, so it changes nothing.
         if (LegacyFeedbackGuard.Lock(this))
         {
            if (e.PropertyName == nameof(Value))
            {
               Text = Value.ToLongStringFormat();
            }

            // Unlock is reached only when Lock succeeded, so the pair stays balanced.
            LegacyFeedbackGuard.Unlock(this);
         }
      }
      #endregion

      #region Constructor

      /// <summary>
      /// Constructor.
      /// </summary>
      public PropertyTimestamp()
      {
         _Text = string.Empty;
         PropertyChanged += HandlePropertyChanged;
      }

      #endregion
   }
}
