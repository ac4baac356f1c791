/*
 * Abstract base for the sculpting brushes; it only passes the sculpting menu on to ToolEntity.
 */
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Sculpting {
  public abstract class BrushEntity : ToolEntity {

    public BrushEntity (MenuSculpting sculpting) : base(sculpting) {
    }
  }
}
