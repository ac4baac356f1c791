/*
 * Divides a three-dimensional grid of cells into a regular lattice of blocks, and can add partial
 * blocks for the leftover margin cells on each axis. The public constructor derives the margins,
 * block counts, sizes and world bounds from the cell and block resolutions. It stores them in
 * read-only bound properties and then calls InitializeBlocks to fill BlockData. A restored entity
 * gets its properties back through Deserialize, and Initialize then rebuilds BlockData from them,
 * because the blocks themselves are not serialized. GetBlock, GetNeighbors and Blocks all read
 * BlockData, so InitializeBlocks must have run first.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using System;
using System.Collections.Generic;

namespace Ixbera.Main.Data
{
	public partial class RegularBlockLayout : PresentableEntity
	{
		/// <summary>
		/// This and the other value properties keep their value in the matching IProperty object,
		/// so their setters work only after the private constructor has created those objects.
		/// </summary>
		public Natural3 GridBlockResolution
		{
			get => GridBlockResolutionProperty.Value;

			private set => GridBlockResolutionProperty.Value = value;
		}

		public ulong GridBlockCount
		{
			get => GridBlockCountProperty.Value;

			private set => GridBlockCountProperty.Value = value;
		}

		public Real3 GridBlockSize
		{
			get => GridBlockSizeProperty.Value;

			private set => GridBlockSizeProperty.Value = value;
		}

		public Natural3 GridCellResolution
		{
			get => GridCellResolutionProperty.Value;

			private set => GridCellResolutionProperty.Value = value;
		}

		public Natural3 GridLowerMargin
		{
			get => GridLowerMarginProperty.Value;

			private set => GridLowerMarginProperty.Value = value;
		}

		public Natural3 GridUpperMargin
		{
			get => GridUpperMarginProperty.Value;

			private set => GridUpperMarginProperty.Value = value;
		}

		public ulong GridCellCount
		{
			get => GridCellCountProperty.Value;

			private set => GridCellCountProperty.Value = value;
		}

		public Real3 GridCellSize
		{
			get => GridCellSizeProperty.Value;

			private set => GridCellSizeProperty.Value = value;
		}

		/// <summary>
		/// Covers every cell index, margin cells included; as elsewhere in this class, the second
		/// corner is an exclusive end.
		/// </summary>
		public RegularRange GridRange => new RegularRange(Natural3.Zero, GridCellResolution);

		public AlignedBox GridBounds
		{
			get => GridBoundsProperty.Value;

			private set => GridBoundsProperty.Value = value;
		}

		public AlignedBox GridInnerBounds
		{
			get => GridInnerBoundsProperty.Value;

			private set => GridInnerBoundsProperty.Value = value;
		}

		public Natural3 BlockCellResolution
		{
			get => BlockCellResolutionProperty.Value;

			private set => BlockCellResolutionProperty.Value = value;
		}

		public ulong BlockCellCount
		{
			get => BlockCellCountProperty.Value;

			private set => BlockCellCountProperty.Value = value;
		}

		/// <summary>
		/// Every block position; InitializeBlocks iterates this range to fill BlockData.
		/// </summary>
		public RegularRange BlockRange => new RegularRange(Natural3.Zero, GridBlockResolution);

		public Real3 BlockSize
		{
			get => BlockSizeProperty.Value;

			private set => BlockSizeProperty.Value = value;
		}

		/// <summary>
		/// Set once by the constructor; it changes both the block count per axis and where
		/// BlockStart places the block edges.
		/// </summary>
		public bool MarginalBlocks
		{
			get => MarginalBlocksProperty.Boolean;

			private set => MarginalBlocksProperty.Boolean = value;
		}

		public IEnumerable<RegularBlock> Blocks
		{
			get
			{
				// The first axis varies fastest: with resolution (2,2,1) the order is (0,0,0),
				// (1,0,0), (0,1,0), (1,1,0).
				for (ulong i3 = 0; i3 < GridBlockResolution.N3; i3++)
				{
					for (ulong i2 = 0; i2 < GridBlockResolution.N2; i2++)
					{
						for (ulong i1 = 0; i1 < GridBlockResolution.N1; i1++)
						{
							RegularBlock block = BlockData[i1, i2, i3];

							yield return block;
						}
					}
				}
			}
		}

		public IPropertyNatural3 GridBlockResolutionProperty { get; }
		public IPropertyNatural GridBlockCountProperty { get; }
		public IPropertyReal3 GridBlockSizeProperty { get; }

		public IPropertyNatural3 GridCellResolutionProperty { get; }
		public IPropertyNatural3 GridLowerMarginProperty { get; }
		public IPropertyNatural3 GridUpperMarginProperty { get; }
		public IPropertyNatural GridCellCountProperty { get; }
		public IPropertyReal3 GridCellSizeProperty { get; }
		public IPropertyAlignedBox GridBoundsProperty { get; }
		public IPropertyAlignedBox GridInnerBoundsProperty { get; }

		public IPropertyNatural3 BlockCellResolutionProperty { get; }
		public IPropertyNatural BlockCellCountProperty { get; }
		public IPropertyReal3 BlockSizeProperty { get; }
		public IPropertyLogical MarginalBlocksProperty { get; }

		/// <summary>
		/// Indexed [N1, N2, N3] by block position; it is not among the serialized properties and is
		/// always rebuilt by InitializeBlocks.
		/// </summary>
		RegularBlock[,,] BlockData { get; set; } = null;

		/// <summary>
		/// Builds one block per BlockRange position. With MarginalBlocks the first and last block
		/// on an axis hold the lower and upper margin cells; without, margin cells lie in no block.
		/// </summary>
		private void InitializeBlocks()
		{
			BlockData = new RegularBlock[GridBlockResolution.N1, GridBlockResolution.N2, GridBlockResolution.N3];

			foreach (Natural3 position in BlockRange)
			{
				Natural3 min = new Natural3(
					BlockStart(position.N1, GridLowerMargin.N1, BlockCellResolution.N1, GridCellResolution.N1),
					BlockStart(position.N2, GridLowerMargin.N2, BlockCellResolution.N2, GridCellResolution.N2),
					BlockStart(position.N3, GridLowerMargin.N3, BlockCellResolution.N3, GridCellResolution.N3));
				// The next block's start is this block's exclusive end, so adjacent blocks share
				// faces with no gap or overlap.
				Natural3 max = new Natural3(
					BlockStart(position.N1 + 1, GridLowerMargin.N1, BlockCellResolution.N1, GridCellResolution.N1),
					BlockStart(position.N2 + 1, GridLowerMargin.N2, BlockCellResolution.N2, GridCellResolution.N2),
					BlockStart(position.N3 + 1, GridLowerMargin.N3, BlockCellResolution.N3, GridCellResolution.N3));
				// Cell indices become world coordinates measured from the grid's lower corner;
				// with cell size 0.5, cell 5 lies 2.5 above GridBounds.Min.
				AlignedBox bounds = AlignedBox.FromLimits(GridBounds.Min + (Real3)min * GridCellSize, GridBounds.Min + (Real3)max * GridCellSize);

				BlockData[position.N1, position.N2, position.N3] = new RegularBlock(position, new RegularRange(min, max), bounds);
			}
		}

		/// <summary>
		/// First cell of the block at index on one axis; index one past the last block gives the
		/// end. Example: 10 cells, blocks of 4, lower margin 1, marginal blocks: 0, 1, 5, 9, 10.
		/// </summary>
		private ulong BlockStart(ulong index, ulong lowerMargin, ulong blockCells, ulong gridCells)
		{
			// Marginal blocks with a lower margin shift the lattice back one whole block, so index
			// 0 starts below zero and index 1 starts at the margin; otherwise index 0 starts at
			// the margin.
			long offset = (long)lowerMargin - ((MarginalBlocks && lowerMargin > 0) ? (long)blockCells : 0L);
			// Signed arithmetic allows the negative start; clamping to 0..gridCells then fixes the
			// first marginal block at cell 0 and trims the last one to the grid end.
			return (ulong)System.Math.Min(System.Math.Max(offset + (long)(index * blockCells), 0L), (long)gridCells);
		}

		/// <summary>
		/// Yields the block itself and every block up to one step away on each axis, clipped to the
		/// grid: at most 27, and 8 for a corner block when each axis has at least two blocks.
		/// </summary>
		public IEnumerable<RegularBlock> GetNeighbors(RegularBlock block)
		{
			// Taking the maximum before subtracting keeps position 0 from wrapping below zero.
			Natural3 low = Function.Max(block.Position, Natural3.One) - Natural3.One;
			// This is an exclusive end: position 3 of 4 blocks gives min(4, 3) + 1 = 4, so the
			// range stops at the last block.
			Natural3 high = Function.Min(block.Position + Natural3.One, GridBlockResolution - Natural3.One) + Natural3.One;

			RegularRange blockRange = new RegularRange(low, high);

			foreach (Natural3 blockPosition in blockRange)
			{
				yield return GetBlock(blockPosition);
			}
		}

		/// <summary>
		/// Radius 1 matches the other overload and radius 0 yields only the block itself; larger
		/// radii widen the box on each axis, clipped to the grid.
		/// </summary>
		public IEnumerable<RegularBlock> GetNeighbors(RegularBlock block, ulong radius)
		{
			// Clamping the position up to the radius first gives max(0, position - radius) without
			// unsigned underflow.
			Natural3 low = Function.Max(block.Position, Natural3.One * radius) - Natural3.One * radius;
			// Adding the radius before clamping keeps the unsigned value from wrapping when the
			// radius exceeds GridBlockResolution.
			Natural3 high = Function.Min(block.Position + Natural3.One * radius, GridBlockResolution - Natural3.One) + Natural3.One;

			RegularRange blockRange = new RegularRange(low, high);

			foreach (Natural3 blockPosition in blockRange)
			{
				yield return GetBlock(blockPosition);
			}
		}

		/// <summary>
		/// Positions outside BlockRange raise ArgumentOutOfRangeException instead of an array index
		/// failure.
		/// </summary>
		public RegularBlock GetBlock(Natural3 blockPosition)
		{
			if (blockPosition >= Natural3.Zero
				&& blockPosition < GridBlockResolution)
			{
				return BlockData[blockPosition.N1, blockPosition.N2, blockPosition.N3];
			}
			else
			{
				throw new ArgumentOutOfRangeException(nameof(blockPosition));
			}
		}

		public void ShowGraticule(WorkspaceView view)
		{
			// Picks block 1 on each axis, or block 0 where an axis has one block. Block 1 always
			// starts on the lattice of full blocks, at the lower margin or one block past it,
			// while a marginal block 0 starts at cell 0.
			Natural3 lastBlockIndex = Function.Min(GridBlockResolution - Natural3.One, Natural3.One);

			view.Graticule.EnableProjection = Logical.True;
			view.Graticule.EnableBackground = Logical.True;
			view.Graticule.ColorizePlanes = Logical.True;
			view.Graticule.FadeoutMargin = Logical.False;
			view.Graticule.Bounds = GridBounds;
			// Only the first axis sets the subdivisions and the base size.
			view.Graticule.Subdivisions = BlockCellResolution.N1;
			view.Graticule.BaseSize = Real3.One * BlockSize.X1;
			view.Graticule.LineWidth = 1;
			// Offsetting to that block's corner lines the graticule up with the edges of full
			// blocks.
			view.Graticule.Offset = GetBlock(lastBlockIndex).Bounds.Min;
			view.Graticule.Tint = Ixbera.Base.Color.Black;
		}

		/// <summary>
		/// Computes per axis the same cell range that InitializeBlocks gets from BlockStart, case
		/// by case instead of by clamping. Example: 10 cells, blocks of 4, margins 1 and 1,
		/// marginal blocks: position 2 gives cells 5 to 9, position 3 gives cells 9 to 10.
		/// </summary>
		private RegularRange FindBlockRange(Natural3 blockPosition)
		{
			ulong[] low = new ulong[3];
			ulong[] high = new ulong[3];

			// The lower margin is half the residual rounded down, so it never exceeds the upper
			// margin, and no case needs a lower margin without an upper one.
			for (ulong i = 0; i < 3; i++)
			{
				// Fall1: unterster Block (und es gibt einen unteren Rand)
				if (MarginalBlocks
					&& GridLowerMargin[i] > 0
					&& blockPosition[i] == 0)
				{
					low[i] = 0;
					high[i] = GridLowerMargin[i];
				}
				// Fall2: oberster Block (und es gibt keinen unteren Rand aber einen oberen Rand)
				else if (MarginalBlocks
					&& GridLowerMargin[i] == 0
					&& GridUpperMargin[i] > 0
					&& blockPosition[i] == GridBlockResolution[i] - 1)
				{
					low[i] = blockPosition[i] * BlockCellResolution[i];
					high[i] = GridCellResolution[i];
				}
				// Fall3: oberster Block (und es gibt einen unteren Rand und einen oberen Rand)
				else if (MarginalBlocks
					&& GridLowerMargin[i] > 0
					&& GridUpperMargin[i] > 0
					&& blockPosition[i] == GridBlockResolution[i] - 1)
				{
					low[i] = (blockPosition[i] - 1) * BlockCellResolution[i] + GridLowerMargin[i];
					high[i] = GridCellResolution[i];
				}
				// Fall4: alle anderen Blöcke (und es gibt einen unteren Rand)
				else if (MarginalBlocks
					&& GridLowerMargin[i] > 0
					&& blockPosition[i] > 0)
				{
					low[i] = (blockPosition[i] - 1) * BlockCellResolution[i] + GridLowerMargin[i];
					high[i] = low[i] + BlockCellResolution[i];
				}
				//Fall5: alle übrigen Blöcke (ohne Randblöcke oder ohne unteren Rand)
				else
				{
					low[i] = blockPosition[i] * BlockCellResolution[i] + GridLowerMargin[i];
					high[i] = low[i] + BlockCellResolution[i];
				}
			}

			return new RegularRange(new Natural3(low), new Natural3(high));
		}

		/// <summary>
		/// Scales from GridBounds.Min by GridCellSize as InitializeBlocks does; the range end is
		/// exclusive, so max is the far face of the last cell.
		/// </summary>
		private AlignedBox FindBlockBounds(RegularRange blockRange)
		{
			Real3 min = GridBounds.Min + GridCellSize * (Real3)blockRange.Min;
			Real3 max = GridBounds.Min + GridCellSize * (Real3)blockRange.Max;

			return new AlignedBox(min, max);
		}

		[EntityConstruction]
		public static void Create(IEntityConstructionContext context, out IEntity entity)
		{
			// Builds a layout with the context's id and empty properties for Deserialize to fill;
			// any other entity type gives null.
			entity = (context.EntityType == typeof(RegularBlockLayout)) ? new RegularBlockLayout(context.EntityId) : null;
		}

		[EntityDeserialization]
		public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
			// Reads the fourteen properties in the same order that Serialize writes them, so keep
			// the two lists in step.
			if (entity is RegularBlockLayout layout)
			{
				context.Deserialize(layout.GridBlockResolutionProperty);
				context.Deserialize(layout.GridBlockCountProperty);
				context.Deserialize(layout.GridBlockSizeProperty);

				context.Deserialize(layout.GridCellResolutionProperty);
				context.Deserialize(layout.GridLowerMarginProperty);
				context.Deserialize(layout.GridUpperMarginProperty);
				context.Deserialize(layout.GridCellCountProperty);
				context.Deserialize(layout.GridCellSizeProperty);
				context.Deserialize(layout.GridBoundsProperty);
				context.Deserialize(layout.GridInnerBoundsProperty);

				context.Deserialize(layout.BlockCellResolutionProperty);
				context.Deserialize(layout.BlockCellCountProperty);
				context.Deserialize(layout.BlockSizeProperty);

				context.Deserialize(layout.MarginalBlocksProperty);
			}
		}

		[EntityInitialization]
		public static void Initialize(IEntityInitializationContext context, IEntity entity)
		{
			if (entity is RegularBlockLayout layout)
			{
				// Needs the restored values, because InitializeBlocks reads the resolutions, lower
				// margin, grid bounds, cell size and MarginalBlocks.
				layout.InitializeBlocks();
			}
		}

		[EntitySerialization]
		public static void Serialize(IEntitySerializationContext context, IEntity entity)
		{
			if (entity is RegularBlockLayout layout)
			{
				// Only the properties are written; the blocks are derived from them again on load.
				context.Serialize(layout.GridBlockResolutionProperty);
				context.Serialize(layout.GridBlockCountProperty);
				context.Serialize(layout.GridBlockSizeProperty);

				context.Serialize(layout.GridCellResolutionProperty);
				context.Serialize(layout.GridLowerMarginProperty);
				context.Serialize(layout.GridUpperMarginProperty);
				context.Serialize(layout.GridCellCountProperty);
				context.Serialize(layout.GridCellSizeProperty);
				context.Serialize(layout.GridBoundsProperty);
				context.Serialize(layout.GridInnerBoundsProperty);

				context.Serialize(layout.BlockCellResolutionProperty);
				context.Serialize(layout.BlockCellCountProperty);
				context.Serialize(layout.BlockSizeProperty);

				context.Serialize(layout.MarginalBlocksProperty);
			}
		}


		/// <summary>
		/// With marginal blocks, 10 cells per axis in blocks of 4 give 2 full blocks, residual 2,
		/// margins 1 and 1, and 4 blocks. 9 cells give margins 0 and 1 and 3 blocks, and 8 cells
		/// give no margins and 2 blocks. The chained private constructor supplies a random id and
		/// the property objects.
		/// </summary>
		public RegularBlockLayout(Natural3 gridCellResolution, Natural3 blockCellResolution, Real3 gridCellSize, Real3 gridCenterPosition, bool marginalBlocks) : this(UniqueId.CreateFromPRNG())
		{
			if (!(gridCellResolution > Natural3.Zero))
			{
				throw new ArgumentException("All components must be greater than zero.", nameof(gridCellResolution));
			}

			// A zero block component would make the quotient and modulo below divide by zero.
			if (!(blockCellResolution > Natural3.Zero))
			{
				throw new ArgumentException("All components must be greater than zero.", nameof(blockCellResolution));
			}

			if (!(gridCellSize > Real3.Zero))
			{
				throw new ArgumentException("All components must be greater than zero.", nameof(gridCellSize));
			}

			Natural3 blockGridCellCount = Function.QuotientFloor(gridCellResolution, blockCellResolution);
			Natural3 residualCellCount = Function.Modulo(gridCellResolution, blockCellResolution);

			MarginalBlocks = marginalBlocks;

			// An odd residual puts its extra cell in the upper margin: residual 3 gives lower 1
			// and upper 2.
			GridLowerMargin = residualCellCount / 2;
			GridUpperMargin = residualCellCount - GridLowerMargin;

			if (marginalBlocks)
			{
				// Sign adds one block per axis for each nonzero margin.
				GridBlockResolution = blockGridCellCount + Function.Sign(GridLowerMargin) + Function.Sign(GridUpperMargin);
			}
			else
			{
				GridBlockResolution = blockGridCellCount;
			}

			GridBlockCount = GridBlockResolution.ComponentProduct;
			GridBlockSize = (Real3)GridBlockResolution * gridCellSize;
			GridCellResolution = gridCellResolution;
			GridCellCount = GridCellResolution.ComponentProduct;
			GridCellSize = gridCellSize;
			Real3 gridSize = (Real3)GridCellResolution * GridCellSize;
			// The grid is centred on gridCenterPosition, and its lower corner is the origin for
			// every block's bounds.
			GridBounds = AlignedBox.FromCenterSize(gridCenterPosition, gridSize);
			Real3 gridInnerSize = (Real3)(GridCellResolution - GridLowerMargin - GridUpperMargin) * GridCellSize;
			// The inner box shares the grid's center and leaves out both margins.
			GridInnerBounds = AlignedBox.FromCenterSize(gridCenterPosition, gridInnerSize);
			BlockCellResolution = blockCellResolution;
			BlockCellCount = blockCellResolution.ComponentProduct;
			BlockSize = (Real3)blockCellResolution * GridCellSize;

			// Runs last because it reads the values set above.
			InitializeBlocks();
		}

		/// <summary>
		/// Creates the fourteen read-only properties and registers each with AddFeature; both the
		/// public constructor and Create go through here.
		/// </summary>
		private RegularBlockLayout(UniqueId id) : base(id)
		{
			IPropertyNatural3 p1 = new PropertyNatural3 { Caption = Format.Caption("GridBlockResolution"), Editable = false };
			GridBlockResolutionProperty = p1;
			AddFeature(p1);

			IPropertyNatural p2 = new PropertyNatural { Caption = Format.Caption("GridBlockCount"), Editable = false };
			GridBlockCountProperty = p2;
			AddFeature(p2);

			IPropertyReal3 p3 = new PropertyReal3 { Caption = Format.Caption("GridBlockSize"), Editable = false };
			GridBlockSizeProperty = p3;
			AddFeature(p3);

			IPropertyNatural3 p4 = new PropertyNatural3 { Caption = Format.Caption("GridCellResolution"), Editable = false };
			GridCellResolutionProperty = p4;
			AddFeature(p4);

			IPropertyNatural3 p5 = new PropertyNatural3 { Caption = Format.Caption("GridLowerMargin"), Editable = false };
			GridLowerMarginProperty = p5;
			AddFeature(p5);

			IPropertyNatural3 p6 = new PropertyNatural3 { Caption = Format.Caption("GridUpperMargin"), Editable = false };
			GridUpperMarginProperty = p6;
			AddFeature(p6);

			IPropertyNatural p7 = new PropertyNatural { Caption = Format.Caption("GridCellCount"), Editable = false };
			GridCellCountProperty = p7;
			AddFeature(p7);

			IPropertyReal3 p8 = new PropertyReal3 { Caption = Format.Caption("GridCellSize"), Editable = false };
			GridCellSizeProperty = p8;
			AddFeature(p8);

			IPropertyAlignedBox p9 = new PropertyAlignedBox { Caption = Format.Caption("GridBounds"), Editable = false };
			GridBoundsProperty = p9;
			AddFeature(p9);

			IPropertyAlignedBox p10 = new PropertyAlignedBox { Caption = Format.Caption("GridInnerBounds"), Editable = false };
			GridInnerBoundsProperty = p10;
			AddFeature(p10);

			IPropertyNatural3 p11 = new PropertyNatural3 { Caption = Format.Caption("BlockCellResolution"), Editable = false };
			BlockCellResolutionProperty = p11;
			AddFeature(p11);

			IPropertyNatural p12 = new PropertyNatural { Caption = Format.Caption("BlockCellCount"), Editable = false };
			BlockCellCountProperty = p12;
			AddFeature(p12);

			IPropertyReal3 p13 = new PropertyReal3 { Caption = Format.Caption("BlockSize"), Editable = false };
			BlockSizeProperty = p13;
			AddFeature(p13);

			IPropertyLogical p14 = new PropertyLogical { Caption = Format.Caption("MarginalBlocks"), Editable = false };
			MarginalBlocksProperty = p14;
			AddFeature(p14);
		}
	}
}
