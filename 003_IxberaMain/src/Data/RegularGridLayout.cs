using System;
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Data
{
  /// <summary>
  /// Represents an arrangement of cells in a regular grid.
  /// </summary>
  /// <remarks>
  /// The layout defines the geometric properties of a regular grid
  /// (cells are cuboid with edges parallel to the grid's axes).
  /// </remarks>
  public class RegularGridLayout: PresentableEntity
  {
    public const ulong MinCellCount = 100;

    /// <summary>
    /// Gets the resolution, i.e. the number of cells in each direction.
    /// </summary>
    public Natural3 Resolution { get => ResolutionProperty.Value; private set => ResolutionProperty.Value = value; }

    /// <summary>
    /// Gets the cell count, i.e. the total number of cells.
    /// </summary>
    public ulong CellCount { get => CellCountProperty.Value; private set => CellCountProperty.Value = value; }

    /// <summary>
    /// Gets the cell size, i.e. the sidelength of each cell.
    /// </summary>
    public Real3 CellSize { get => CellSizeProperty.Value; private set => CellSizeProperty.Value = value; }

    /// <summary>
    /// Gets the spacing, i.e. the minimal dimension of a single cell.
    /// </summary>
    public double Spacing { get => SpacingProperty.Value; private set => SpacingProperty.Value = value; }

    /// <summary>
    /// Gets the range of cells.
    /// </summary>
    public RegularRange Range => new RegularRange(Natural3.Zero, Resolution);

    /// <summary>
    /// Gets the bounding box.
    /// </summary>
    public AlignedBox Bounds { get => BoundsProperty.Value; private set => BoundsProperty.Value = value; }

    /// <summary>
    /// Gets the resolution property.
    /// </summary>
    public IPropertyNatural3 ResolutionProperty { get; }
    
    /// <summary>
    /// Gets the cell count property.
    /// </summary>
    public IPropertyNatural CellCountProperty { get; }
    
    /// <summary>
    /// Gets the cell size property.
    /// </summary>
    public IPropertyReal3 CellSizeProperty { get; }

    /// <summary>
    /// Gets the spacing property.
    /// </summary>
    public IPropertyReal SpacingProperty { get; }

    /// <summary>
    /// Gets the bounds property.
    /// </summary>
    public IPropertyAlignedBox BoundsProperty { get; }

    /// <summary>
    /// Returns an enumeration of <paramref name="count"/> sub-ranges dividing the entire range into equal parts.
    /// </summary>
    public IEnumerable<RegularRange> Subdivision(ulong count)
    {
      // Integer division per axis, so each block spans Resolution / count cells; for a resolution
      // of (10, 10, 10) and count 3 the step is (3, 3, 3). A count above any axis gives a step
      // of one cell on that axis, and a count of zero divides by zero.
      var step = Resolution / count;
      step = new Natural3(step.N1 == 0 ? 1UL : step.N1,
                          step.N2 == 0 ? 1UL : step.N2,
                          step.N3 == 0 ? 1UL : step.N3);

      // The loops step by whole blocks, so a resolution that is not a multiple of the step yields
      // extra partial blocks at the far edges; (10, 10, 10) split by 3 gives 4 blocks per axis, 64
      // in all.
      for (ulong n3 = Range.Min.N3; n3 < Range.Max.N3; n3 += step.N3)
        for (ulong n2 = Range.Min.N2; n2 < Range.Max.N2; n2 += step.N2)
          for (ulong n1 = Range.Min.N1; n1 < Range.Max.N1; n1 += step.N1)
          {
            var min = new Natural3(n1, n2, n3);
            var max = min + step;
            // The last block on each axis may reach past Resolution, so it is intersected with
            // Range to drop cells outside the grid.
            yield return new RegularRange(min, max) & Range; // Clipped to this range
          }
    }

    /// <summary>
    /// Configures the graticule of a workspace view.
    /// </summary>
    public void ShowGraticule(WorkspaceView view)
    {
      view.Graticule.EnableProjection = Logical.True;
      view.Graticule.EnableBackground = Logical.True;
      view.Graticule.ColorizePlanes   = Logical.False;
      view.Graticule.FadeoutMargin    = Logical.False;

      // The graticule lines are anchored at the grid's lower corner so they fall on cell
      // boundaries.
      var offset = Bounds.Min;

      view.Graticule.Bounds       = Bounds;
      view.Graticule.Subdivisions = 10U;
      // One major graticule square spans ten cells, matching the ten subdivisions.
      view.Graticule.BaseSize     = Real3.One * Spacing * 10;
      view.Graticule.LineWidth    = 1.0;
      view.Graticule.Offset       = offset;
      view.Graticule.Tint         = Color.Black;
    }

    /// <summary>
    /// Creates a new layout from the requested spacing and bounds.
    /// </summary>
    /// <remarks>
    /// The requested spacing is guaranteed to be the minimum spacing of the created layout;
    /// the new layout's spacing will likely be greater than the requested.
    /// The requested bounds guaranteed to be fully contained within the created layout;
    /// The new layout's bounds will likely be larger than the requested bounds.
    /// </remarks>
    public static RegularGridLayout Create(AlignedBox requestedBounds, double requestedSpacing)
    {
      // NOTE: Computes the cell size such that every cell has dimensions greater than the requested spacing.

      if (!requestedBounds.IsPositive)
        throw new ArgumentException("The requested bounds must be of positive size.", nameof(requestedBounds));

      // Written as a negated comparison so that NaN is rejected as well as zero and negative
      // values.
      if (!(requestedSpacing > 0))
        throw new ArgumentException("The requested spacing is too small.", nameof(requestedSpacing));

      // 1. We have a requested spacing around which every cell in the desired layout must be contained entirely.

      Real3 requestedCellSize = Real3.One * requestedSpacing;

      // Rounding up per axis makes the cell count large enough to cover the requested bounds; a
      // size of 10.5 with spacing 2 gives 6 cells.
      var resolution = (Natural3)Function.Ceiling(requestedBounds.Size / requestedCellSize);
      // Odd counts are raised to the next even count so the grid splits evenly about the centre; 5
      // becomes 6, and 6 stays 6.
      resolution = new Natural3(resolution.N1 % 2 == 0 ? resolution.N1 : resolution.N1 + 1,
                                resolution.N2 % 2 == 0 ? resolution.N2 : resolution.N2 + 1,
                                resolution.N3 % 2 == 0 ? resolution.N3 : resolution.N3 + 1);

      // Cached as the product of the three counts, so it must be recomputed whenever the
      // resolution changes.
      ulong cellCount = resolution.ComponentProduct;

      // 2. We have a layout of desired dimensions that completely envelops the requested bounds.
      //    Each cell covers at least the same overall volume as a cube with sidelength equal to the requested spacing.

      AlignedBox updatedBounds = AlignedBox.FromCenterSize(requestedBounds.Center, requestedCellSize * (Real3)resolution);

      // The cell size and spacing stay as requested; only the resolution and bounds grow to cover
      // the requested box.
      return new RegularGridLayout(resolution, cellCount, requestedCellSize, requestedSpacing, updatedBounds);
    }

    #region Constructors and Serialization

    [EntityConstruction]
    public static void Create(IEntityConstructionContext context, out IEntity entity)
    {
      // Returns null for any other entity type so that this factory only builds layouts.
      entity = context.EntityType == typeof(RegularGridLayout) ? new RegularGridLayout(context.EntityId) : null;
    }

    [EntityDeserialization]
    public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
    {
      if (entity is RegularGridLayout layout)
      {
        // Properties are read in the same order in which Serialize writes them; changing one order
        // without the other breaks stored data.
        context.Deserialize(layout.ResolutionProperty);
        context.Deserialize(layout.CellCountProperty);
        context.Deserialize(layout.CellSizeProperty);
        context.Deserialize(layout.SpacingProperty);
        context.Deserialize(layout.BoundsProperty);
      }
    }

    [EntityInitialization]
    public static void Initialize(IEntityInitializationContext context, IEntity entity)
    {
    }

    [EntitySerialization]
    public static void Serialize(IEntitySerializationContext context, IEntity entity)
    {
      if (entity is RegularGridLayout layout)
      {
        // Keep this order in step with Deserialize.
        context.Serialize(layout.ResolutionProperty);
        context.Serialize(layout.CellCountProperty);
        context.Serialize(layout.CellSizeProperty);
        context.Serialize(layout.SpacingProperty);
        context.Serialize(layout.BoundsProperty);
      }
    }

    /// <summary>
    /// Creates a new layout from resolution, cell size, spacing and bounds.
    /// </summary>
    public RegularGridLayout(Natural3 resolution, ulong cellCount, Real3 cellSize, double spacing, AlignedBox bounds)
      : this(UniqueId.CreateFromPRNG())
    {
      Resolution = resolution;
      CellCount  = cellCount;
      CellSize   = cellSize;
      Spacing    = spacing;
      Bounds     = bounds;
    }

    /// <summary>
    /// Initializes the layout.
    /// </summary>
    private RegularGridLayout(UniqueId id)
      : base(id)
    {
      // Construct properties

      PropertyNatural3 resolutionProperty;

      // Each property is added to the entity and kept in a read-only accessor; all are read-only,
      // since only Create or deserialization sets them.
      AddFeature(resolutionProperty = new PropertyNatural3()
      {
        Caption  = Format.Caption(nameof(Resolution)),
        Editable = false
      });

      ResolutionProperty = resolutionProperty;


      PropertyNatural cellCountProperty;

      AddFeature(cellCountProperty = new PropertyNatural()
      {
        Caption  = Format.Caption(nameof(CellCount)),
        Editable = false
      });

      CellCountProperty = cellCountProperty;


      PropertyReal3 sizeProperty;

      AddFeature(sizeProperty = new PropertyReal3()
      {
        Caption   = Format.Caption(nameof(CellSize)),
        Precision = 2,
        Editable  = false
      });

      CellSizeProperty = sizeProperty;


      PropertyReal spacingProperty;

      AddFeature(spacingProperty = new PropertyReal()
      {
        Caption   = Format.Caption(nameof(Spacing)),
        Precision = 2,
        Unit      = "units",
        Editable  = false
      });

      SpacingProperty = spacingProperty;


      PropertyAlignedBox boundsProperty;

      AddFeature(boundsProperty = new PropertyAlignedBox()
      {
        Caption  = Format.Caption(nameof(Bounds)),
        Editable = false
      });

      BoundsProperty = boundsProperty;
    }

    #endregion
  }
}
