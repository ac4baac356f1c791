/*
 * Extends PrimitiveBuilder with a two-component width and a scalar height, and no side count.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Design;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Modeling.Primitives
{
	public interface PyramidBuilder: 
		PrimitiveBuilder
	{
		Real2 Width { get; set; }
		Double Height { get; set; }
	}
}
