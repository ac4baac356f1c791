using System;
using System.Threading;
using Ixbera.Base.Text;

namespace Ixbera.Base.Binding
{
  /// <summary>
  /// Implements a mutable logical value.
  /// </summary>
  public sealed class PropertyLogical : Property<Logical>, IPropertyLogical
  {
    /// <summary>
    /// A glyph attached to the property itself, separate from the two glyphs the toggle command
    /// switches between.
    /// </summary>
    private GlyphType _glyph;
    /// <summary>
    /// Gets or sets a GUI glyph that will be attached to this property in GUI.
    /// </summary>
    public GlyphType Glyph
    {
      get
      {
        return _glyph;
      }
      set
      {
        Set(ref _glyph, value);
      }
    }

    /// <summary>
    /// This backing field is read by GlyphTrue, not by the property declared right below it.
    /// </summary>
    private GlyphType _glyphTrue;
    /// <summary>
    /// Gets or sets a GUI glyph that will be displayed in <see cref="ToggleCommand"/> when the current value is <see cref="Logical.False"/>.
    /// </summary>
    public GlyphType GlyphFalse
    {
      get
      {
        return _glyphFalse;
      }
      set
      {
        Set(ref _glyphFalse, value);
      }
    }

    /// <summary>
    /// This backing field is read by GlyphFalse, not by the property declared right below it.
    /// </summary>
    private GlyphType _glyphFalse;
    /// <summary>
    /// Gets or sets a GUI glyph that will be displayed in <see cref="ToggleCommand"/> when the current value is <see cref="Logical.True"/>.
    /// </summary>
    public GlyphType GlyphTrue
    {
      get
      {
        return _glyphTrue;
      }
      set
      {
        Set(ref _glyphTrue, value);
      }
    }

    private IPropertyEnumeration _enumeration;
    /// <summary>
    /// Gets or sets an enumeration this property depends on.
    /// </summary>
    public IPropertyEnumeration Enumeration
    {
      get
      {
        return _enumeration;
      }
      set
      {
        Set(ref _enumeration, value);
      }
    }

    private ulong _enumerator;
    /// <summary>
    /// Gets or sets an enumerator of the enumeration this property depends on.
    /// </summary>
    public ulong Enumerator
    {
      get
      {
        return _enumerator;
      }
      set
      {
        Set(ref _enumerator, value);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this logical value equals <see cref="Logical.True"/>.
    /// </summary>
    public bool Boolean
    {
      get
      {
        // Any value other than Logical.False reads as true here, so a third state would count as
        // true.
        return Value != Logical.False;
      }
      set
      {
        Value = value ? Logical.True : Logical.False;
      }
    }

    /// <summary>
    /// Gets a command that let users toggle the value of this property.
    /// 
    /// <para>
    /// A host application's GUI will render this command's text or glyph on top of any icon or text
    /// associated with this property.
    /// </para>
    /// </summary>
    public ICommand ToggleCommand { get; }

    /// <summary>
    /// Method of <see cref="ToggleCommand"/>, toggles the value.
    /// </summary>
    public void Toggle()
    {
      // A property that is not editable ignores toggles entirely, matching the command being
      // disabled.
      if (Editable)
      {
        if (Value == Logical.False)
        {
          Value = Logical.True;
        }
        else
        {
          // When linked to an enumeration and this choice is the selected one, turning it off
          // would leave no choice selected, so the value stays true.
          if ((Enumeration != null) && (Enumeration.Value == Enumerator))
          {
            // In enumeration mode, we can not toggle back to no selection!
          }
          else
          {
            Value = Logical.False;
          }
        }
      }
    }

    private void UpdateValue()
    {
      // Without a linked enumeration the value is left as it is; with one, the value mirrors
      // whether this enumerator is selected.
      if (Enumeration != null)
      {
        if (Enumeration.Value == Enumerator)
        {
          Value = Logical.True;
        }
        else
        {
          Value = Logical.False;
        }
      }
    }

    private void UpdateCommand()
    {
      var command = ToggleCommand as Command;
      if (command != null)
      {
        // The command's glyph follows the value, and only a true value pushes this enumerator back
        // into the linked enumeration.
        if (Value == Logical.False)
        {
          command.Glyph = GlyphFalse;
        }
        else
        {
          command.Glyph = GlyphTrue;
          if (Enumeration != null)
          {
            // Selecting this enumerator makes this toggle act as one option of a selection list;
            // other toggles bound to the same enumeration then turn false through their own
            // handlers.
            Enumeration.Value = Enumerator;
          }
        }
      }
    }

    private void HandleValueChanged(object sender, ValueChangedArgs<Logical> e)
    {
      UpdateCommand();
    }

    private IPropertyEnumeration _oldEnumeration;
    private void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // The guard stops this handler from running again while its own updates raise further change
      // notifications.
      if (LegacyFeedbackGuard.Lock(this))
      {
        if (e.PropertyName == "Enumeration")
        {
          if (_oldEnumeration != null)
          {
            // The old enumeration is unsubscribed first, so a replaced enumeration no longer
            // drives this value.
            _oldEnumeration.ValueChanged -= HandleEnumChanged;
          }
          if (Enumeration != null)
          {
            Enumeration.ValueChanged += HandleEnumChanged;
          }
          // The current enumeration is remembered so it can be unsubscribed on the next change.
          _oldEnumeration = Enumeration;
          UpdateValue();
        }
        else if (e.PropertyName == "Enumerator")
        {
          UpdateValue();
        }
        else if (e.PropertyName == "GlyphFalse")
        {
          UpdateCommand();
        }
        else if (e.PropertyName == "GlyphTrue")
        {
          UpdateCommand();
        }
        else if (e.PropertyName == "Editable")
        {
          if (Editable)
          {
            // The command's enabled state tracks Editable, so the toggle cannot be used on a
            // read-only property.
            ToggleCommand.Enabled = true;
          }
          else
          {
            ToggleCommand.Enabled = false;
          }
        }
        LegacyFeedbackGuard.Unlock(this);
      }
    }

    private void HandleEnumChanged(object sender, ValueChangedArgs<ulong> e)
    {
      UpdateValue();
    }

    /// <summary>
    /// Constructs an instance of the <see cref="PropertyLogical"/> class.
    /// </summary>
    public PropertyLogical()
    {
      // Backing fields are set directly so that no change notification fires before the handlers
      // are attached.
      _glyphTrue = GlyphType.LogicalTrue;
      _glyphFalse = GlyphType.None;
      
      ToggleCommand = new Command()
      {
        Caption = "Toggle".Caption(),
        Description = "Toggles between True and False.",
        Glyph = Boolean ? GlyphType.LogicalTrue : GlyphType.LogicalFalse,
        Action = Toggle
      };
      // Setting the glyph from the initial value here keeps the command in step before any value
      // change has happened.
      UpdateCommand();

      // Handlers are attached last; changes made earlier in the constructor reach no handler.
      PropertyChanged += HandlePropertyChanged;
      ValueChanged += HandleValueChanged;
    }
  }
}
