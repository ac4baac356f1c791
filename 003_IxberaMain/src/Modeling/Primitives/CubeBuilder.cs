/*
 * Extends PrimitiveBuilder with one scalar Diameter, whereas CuboidBuilder takes a Real3 Diameter.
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
	public interface CubeBuilder: 
		PrimitiveBuilder
	{
		Double Diameter { get; set; }
	}
}
