/*
 * A sealed sculpting brush that adds nothing to its base except its own icon.
 */
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Sculpting {
  public sealed class BrushDeflate : BrushEntity {

    public BrushDeflate(MenuSculpting sculpting) : base(sculpting) {
      Icon = new RenderIcon("SculptingBrushDeflate");
    }
  }
}
