/*
 * Extends PrimitiveBuilder with a radius and thickness, a two-component angle, and Closed and
 * Inverted flags.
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
	public interface TorusBuilder: 
		PrimitiveBuilder
	{
		Double Radius { get; set; }
		Double Thickness { get; set; }
		Real2 Angle { get; set; }
		Boolean Closed { get; set; }
		Boolean Inverted { get; set; }
	}
}
