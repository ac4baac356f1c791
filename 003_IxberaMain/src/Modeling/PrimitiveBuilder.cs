/*
 * Declares the base that the cone, cube, cuboid, cylinder, ellipsoid, frustum, prism, pyramid,
 * sphere and torus builders extend: a shape and message with their properties, a fillet radius,
 * and UpdateShape.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Design;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Modeling
{
	public interface PrimitiveBuilder: 
		IEntity,
		ISharedObject
	{
		Cascade.IDesignShape Shape { get; set; }
		IPropertyEntity ShapeProperty { get; }
		IMessage Message { get; }
		IPropertyEntity MessageProperty { get; }
		Double FilletRadius { get; set; }
		IPropertyReal FilletRadiusProperty { get; }

		void UpdateShape();
	}
}
