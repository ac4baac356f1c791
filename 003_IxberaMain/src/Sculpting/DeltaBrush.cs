/*
 * Holds a before-and-after pair of sparse fields for a brush edit: an incidence field of ids and a
 * proximity field of reals for the original state, and the same two for the modified state, all
 * laid out over one regular grid.
 */
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Base;

namespace Ixbera.Main.Sculpting {
  public sealed class DeltaBrush : DeltaEntity {
    public ISparseDataField<UniqueId> OriginalIncidence { get; set; }
    public ISparseScalarField<double> OriginalProximity { get; set; }
    public ISparseDataField<UniqueId> ModifiedIncidence { get; set; }
    public ISparseScalarField<double> ModifiedProximity { get; set; }

    public DeltaBrush (RegularGridLayout layout) {
      // All four fields take the layout's bounds and resolution, so one cell position means the
      // same point in the original and the modified data; incidence cells default to UniqueId.Nil
      // and proximity cells to 0.
      OriginalIncidence = Application.Instance.DataProvider.CreateSparseDataFieldUniqueId(layout.Bounds, layout.Resolution, UniqueId.Nil);
      OriginalProximity = Application.Instance.DataProvider.CreateSparseScalarFieldReal(layout.Bounds, layout.Resolution, 0);
      ModifiedIncidence = Application.Instance.DataProvider.CreateSparseDataFieldUniqueId(layout.Bounds, layout.Resolution, UniqueId.Nil);
      ModifiedProximity = Application.Instance.DataProvider.CreateSparseScalarFieldReal(layout.Bounds, layout.Resolution, 0);
    }
  }
}
