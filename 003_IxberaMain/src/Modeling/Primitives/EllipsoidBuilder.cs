/*
 * Extends PrimitiveBuilder with a three-component semidiameter, two-component cap and angle, and
 * Closed and Inverted flags.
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
	public interface EllipsoidBuilder: 
		PrimitiveBuilder
	{
		Real3 Semidiameter { get; set; }
		Real2 Cap { get; set; }
		Real2 Angle { get; set; }
		Boolean Closed { get; set; }
		Boolean Inverted { get; set; }
	}
}
