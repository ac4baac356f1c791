/*
 * Extends PrimitiveBuilder with a three-component Diameter, where CubeBuilder uses a single
 * scalar.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Design;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Modeling.Primitives
{
	public interface CuboidBuilder: 
		PrimitiveBuilder
	{
		Real3 Diameter { get; set; }
	}
}
