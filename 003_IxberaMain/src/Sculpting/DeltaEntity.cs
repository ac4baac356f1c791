/*
 * Abstract base for the delta records, giving each one a fresh id from UniqueId.CreateFromPRNG.
 */
using Ixbera.Main.Binding;
using Ixbera.Base;

namespace Ixbera.Main.Sculpting {
  public abstract class DeltaEntity : PresentableEntity {
    public DeltaEntity () : base(UniqueId.CreateFromPRNG()) {
      //no operation
    }
  }
}
