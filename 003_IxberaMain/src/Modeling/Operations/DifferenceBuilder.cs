/*
 * Extends OperationBuilder with a getter-only operand list, so callers cannot replace the list
 * through this interface.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Design;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Modeling.Operations
{
	public interface DifferenceBuilder:
		OperationBuilder
	{
		IEntityList OperandsList { get; }
	}
}
