/*
 * A dialog that shows a message and asks for a real offset in millimetres, then records which
 * button closed it. Ok and Cancel each set Cancelled first and then call Close, so a caller checks
 * Cancelled before it uses Offset.
 */
using System;
using Ixbera.Main;
using Ixbera.Main.Binding;
using Ixbera.Base;
using Ixbera.Base.Text;
using Ixbera.Base.Binding;

namespace Ixbera.Main.Sculpting {
  public sealed class DialogOffset : DialogGeneric {
    public PropertyStaticText MessageProperty { get; }
    public PropertyReal OffsetProperty { get; }
    public double Offset { get => OffsetProperty.Value; private set => OffsetProperty.Value = value; }
    /// <summary>
    /// This starts false, so it still reads false if neither button action has run.
    /// </summary>
    public bool Cancelled { get; private set; }

    private void Ok () {
      Cancelled = false;
      Close();
    }

    private void Cancel () {
      Cancelled = true;
      Close();
    }

    public DialogOffset () : base("Apply Offset", GlyphType.SculptingApplyOffset) {
      PropertyStaticText message = MessageProperty = new PropertyStaticText () {
        Value = "Please enter an offset to be applied to the surface. Keep in mind that the resulting model must still fit into the bounds of the discretization.",
        Alignment = TextAlignment.Center
      };
      AddFeature(message);

      // The value starts at 0, which is the value Offset returns if the user enters nothing.
      PropertyReal offset = OffsetProperty = new PropertyReal() {
        Caption = Format.Caption("Offset"),
        Value = 0,
        Unit = "mm"
      };
      AddFeature(offset);


      ButtonBar.LeftButtonCommand.Visible = true;
      ButtonBar.LeftButtonCommand.Caption = Format.Caption("Ok");
      ButtonBar.LeftButtonCommand.Glyph = GlyphType.DialogAccept;
      // The left button confirms and the right button cancels; the only difference between their
      // actions is the value stored in Cancelled.
      ButtonBar.LeftButtonCommand.Action = Ok;

      ButtonBar.RightButtonCommand.Visible = true;
      ButtonBar.RightButtonCommand.Caption = Format.Caption("Cancel");
      ButtonBar.RightButtonCommand.Glyph = GlyphType.DialogReject;
      ButtonBar.RightButtonCommand.Action = Cancel;
    }
  }
}
