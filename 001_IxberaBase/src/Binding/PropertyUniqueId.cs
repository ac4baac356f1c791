/*
 * Stores a UniqueId and exposes two commands. One copies the id's canonical text form to the
 * system clipboard through the application's platform service. The other is an edit command whose
 * visibility follows Editable.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using Ixbera.Base.Extraction;
using Ixbera.Base.Runtime;

namespace Ixbera.Base.Binding
{
   /// <summary>
   /// Defines the properties and methods of a property storing a universally unique identifier.
   /// </summary>
   public sealed class PropertyUniqueId: Property<UniqueId>, IPropertyUniqueId
   {
      #region Commands

      /// <inheritdoc/>
      public ICommand EditCommand { get; }

      /// <inheritdoc/>
      public ICommand CopyToClipboardCommand { get; }

      private void Edit()
      {
      }

      /// <inheritdoc/>
      public void CopyToClipboard()
      {
         // Reads Value at the moment the command runs, so the copy always reflects the current id.
         Application.Instance.Platform.CopyToClipboard(Value.ToCanonicalFormat());
      }

      #endregion

      #region Aggregation

      private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName == nameof(Editable))
         {
            // Keeps the edit command visible only while the property is editable, on every later
            // change of Editable.
            EditCommand.Visible = Editable;
         }
      }

      #endregion

      #region Constructor

      /// <summary>
      /// Constructor.
      /// </summary>
      public PropertyUniqueId()
      {
         // Visible is set from Editable at construction because the handler sees only later
         // changes.
         EditCommand = new Command() { Caption = "Edit", Description = "Opens an input dialog for editing this id.", Action = Edit, Glyph = GlyphType.SpecialKeySmall, Visible = Editable };
         CopyToClipboardCommand = new Command() { Caption = "Copy To Clipboard", Description = "Copies the value of this id to the system clipboard.", Action = CopyToClipboard, Glyph = GlyphType.ItemDuplicate };
         // Subscribed after both commands exist, so the handler never finds EditCommand null.
         PropertyChanged += HandlePropertyChanged;
      }

      #endregion
   }
}
