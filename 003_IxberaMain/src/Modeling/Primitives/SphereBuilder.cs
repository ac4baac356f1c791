/*
 * Extends PrimitiveBuilder with a single Radius, the only size it takes.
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
	public interface SphereBuilder: 
		PrimitiveBuilder
	{
		Double Radius { get; set; }
	}
}
