/*
 * A test dialog for stacked dialogs and error handling. Proceed opens a new StackingDialog whose
 * count is one higher and leaves this one open. Throw raises an exception straight out of the
 * button action. Close closes only this dialog.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Engine;

namespace Ixbera.Main.Testing {
  public class StackingDialog : DialogGeneric {
    private int Count { get; set; }
    public PropertyString TextProperty { get; }

    public void Proceed() {
      // Each press makes a new dialog from this dialog's own count, so pressing twice on the
      // depth-0 dialog opens two dialogs, both at depth 1.
      StackingDialog d = new StackingDialog(Count + 1);
      d.Open();
    }

    public void Throw() {
      // Nothing here catches the exception, so it passes to whatever runs the button action.
      throw new Exception("Hello Exception!");
    }

    /// <summary>
    /// The count defaults to 0, so a dialog opened without an argument shows "(0)".
    /// </summary>
    public StackingDialog (int count = 0) : base(Format.Caption(nameof(StackingDialog)), GlyphType.DialogReport) {
      Count = count;

      TextProperty = new PropertyString() {
        Value = $"This will open another dialog ({Count})."
      };
      AddFeature(TextProperty);
      
      ButtonBar.LeftButtonCommand.Visible = true;
      ButtonBar.LeftButtonCommand.Caption = "Close";
      ButtonBar.LeftButtonCommand.Glyph = GlyphType.ButtonArrowLeft;
      ButtonBar.LeftButtonCommand.Action = Close;

      ButtonBar.CenterButtonCommand.Visible = true;
      ButtonBar.CenterButtonCommand.Caption = "Throw";
      ButtonBar.CenterButtonCommand.Glyph = GlyphType.DialogFailure;
      ButtonBar.CenterButtonCommand.Action = Throw;
      
      ButtonBar.RightButtonCommand.Visible = true;
      ButtonBar.RightButtonCommand.Caption = "Proceed";
      ButtonBar.RightButtonCommand.Glyph = GlyphType.ButtonArrowRight;
      ButtonBar.RightButtonCommand.Action = Proceed;
    }
  }
}
