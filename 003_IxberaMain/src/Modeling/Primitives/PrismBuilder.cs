/*
 * Extends PrimitiveBuilder with an unsigned side count, one scalar radius and a height;
 * FrustumBuilder uses a two-component radius.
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
	public interface PrismBuilder: 
		PrimitiveBuilder
	{
		UInt64 Sides { get; set; }
		Double Radius { get; set; }
		Double Height { get; set; }
	}
}
