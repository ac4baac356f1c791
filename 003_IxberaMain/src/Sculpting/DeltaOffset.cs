/*
 * Records an offset edit as dense before-and-after fields, with incidence ids and proximity reals
 * for the original and the modified state, plus a Range over the grid they cover.
 */
using System;
using Ixbera.Base.Math;
using Ixbera.Main.Data;
using Ixbera.Main.Binding;
using Ixbera.Base;

namespace Ixbera.Main.Sculpting {
  public sealed class DeltaOffset : DeltaEntity {
    public RegularRange Range { get; set; }
    public IDenseDataField<UniqueId> OriginalIncidence { get; set; }
    public IDenseScalarField<double> OriginalProximity { get; set; }
    public IDenseDataField<UniqueId> ModifiedIncidence { get; set; }
    public IDenseScalarField<double> ModifiedProximity { get; set; }

    public DeltaOffset (AlignedBox bounds, Natural3 size) {
      OriginalIncidence = Application.Instance.DataProvider.CreateDenseDataFieldUniqueId(bounds, size, UniqueId.Nil);
      OriginalProximity = Application.Instance.DataProvider.CreateDenseScalarFieldReal(bounds, size, 0);
      ModifiedIncidence = Application.Instance.DataProvider.CreateDenseDataFieldUniqueId(bounds, size, UniqueId.Nil);
      ModifiedProximity = Application.Instance.DataProvider.CreateDenseScalarFieldReal(bounds, size, 0);
      // The range runs from Natural3.Zero to size; for example, size (8,8,8) gives (0,0,0) to
      // (8,8,8), so it spans the whole field with no shift, and it can be replaced later through
      // its setter.
      Range = new RegularRange(Natural3.Zero, size);
    }
  }
}
