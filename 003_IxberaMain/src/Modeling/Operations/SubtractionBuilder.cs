/*
 * Extends OperationBuilder with two named model operands, Minuend and Subtrahend, in place of a
 * list, so operand order is explicit.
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
	public interface SubtractionBuilder:
		OperationBuilder
	{
		Cascade.IModelData Minuend { get; set; }
		Cascade.IModelData Subtrahend { get; set; }
	}
}
