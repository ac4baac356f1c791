/*
 * Extends OperationBuilder with a compound model and an unsigned 64-bit Index beside it, so Index
 * cannot be negative.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Design;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Modeling.Operations
{
	public interface DecompositionBuilder:
		OperationBuilder
	{
		Cascade.IModelData Compound { get; set; }
		UInt64 Index { get; set; }
	}
}
