/*
 * Extends PrimitiveBuilder with an unsigned side count, a two-component radius and a height;
 * PrismBuilder differs only by a scalar radius.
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
	public interface FrustumBuilder: 
		PrimitiveBuilder
	{
		UInt64 Sides { get; set; }
		Real2 Radius { get; set; }
		Double Height { get; set; }
	}
}
