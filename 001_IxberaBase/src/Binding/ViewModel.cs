/*
 * Base for objects that report property changes. It holds a fixed id and a display name. Set
 * writes a backing field and raises PropertyChanged, named after the calling member, only when the
 * new value differs by object.Equals. The property classes here route their setters through it,
 * which is what drives their PropertyChanged handlers.
 */
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Ixbera.Base.Extraction;
using DisplayNameAttribute = Ixbera.Base.Extraction.DisplayNameAttribute;
using DescriptionAttribute = Ixbera.Base.Extraction.DescriptionAttribute;
using Ixbera.Base.Runtime;
using Ixbera.Base.Text;

namespace Ixbera.Base.Binding
{
   /// <summary>
   /// Base Class all classes with a "view model"-like behavior such as controllers and widget can derive from.
   /// </summary>
   public abstract class ViewModel: IViewModel
   {
      #region Events

      private PropertyChangedEventHandler _propertyChanged;
      /// <inheritdoc/>
      public event PropertyChangedEventHandler PropertyChanged
      {
         add => _propertyChanged += value;
         remove => _propertyChanged -= value;
      }

      #endregion

      private UniqueId _Id;
      /// <inheritdoc />
      [Service]
      public UniqueId Id => _Id;

      private string _Name;
      /// <inheritdoc />
      [Appearance]
      [DisplayName("Name")]
      [Description("A name used for displaying and identifying the object.")]
      public string Name
      {
         get => _Name;
         set => Set(ref _Name, value);
      }

      protected void Set<PropertyType>(ref PropertyType field, PropertyType value, [CallerMemberName] string name = "")
      {
         // Static object.Equals is null-safe and compares boxed values. For example, setting Name
         // to its current string, or null to null, raises nothing.
         if (!Equals(field, value))
         {
            field = value;
            RaisePropertyChanged(name);
         }
      }
      protected void RaisePropertyChanged(string name)
      {
         // Raised through the private field; with no subscribers nothing happens.
         _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
      }

      #region Constructor

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="id">The unique id.</param>
      public ViewModel(UniqueId id)
      {
         _propertyChanged = null;
         _Id = id;
         // Assigned to the field directly, so construction raises no PropertyChanged.
         _Name = Format.Caption(GetType().Name);
      }

      #endregion
   }
}
