/*
 * Records an edit of a sub-block of the grid as dense before-and-after incidence and proximity
 * fields, along with the block's Size and its Offset in the full grid.
 */
using System;
using Ixbera.Base.Math;
using Ixbera.Main.Data;
using Ixbera.Main.Binding;
using Ixbera.Base;

namespace Ixbera.Main.Sculpting {
  public sealed class DeltaStencil : DeltaEntity {
    public Natural3 Size { get; }
    public Natural3 Offset { get; }
    /// <summary>
    /// The range is rebuilt on each read from Offset and Size; for example, Offset (2,3,0) and Size
    /// (4,4,4) give (2,3,0) to (6,7,4).
    /// </summary>
    public RegularRange Range { get { return new RegularRange(Offset, Offset + Size); } }
    public IDenseDataField<UniqueId> OriginalIncidence { get; set; }
    public IDenseScalarField<double> OriginalProximity { get; set; }
    public IDenseDataField<UniqueId> ModifiedIncidence { get; set; }
    public IDenseScalarField<double> ModifiedProximity { get; set; }

    public DeltaStencil (AlignedBox bounds, Natural3 size, Natural3 offset) {
      Size = size;
      Offset = offset;
      // The fields are created with size alone, not Offset + Size, so they hold only the block's
      // cells, and Range says where that block sits.
      OriginalIncidence = Application.Instance.DataProvider.CreateDenseDataFieldUniqueId(bounds, size, UniqueId.Nil);
      OriginalProximity = Application.Instance.DataProvider.CreateDenseScalarFieldReal(bounds, size, 0);
      ModifiedIncidence = Application.Instance.DataProvider.CreateDenseDataFieldUniqueId(bounds, size, UniqueId.Nil);
      ModifiedProximity = Application.Instance.DataProvider.CreateDenseScalarFieldReal(bounds, size, 0);
    }
  }
}
