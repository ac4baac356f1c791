/*
 * Declares the shared base that the decomposition, difference, intersection, subtraction and union
 * builders extend: a design shape and a message, each with its entity property, plus UpdateShape.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Design;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Modeling
{
	public interface OperationBuilder:
		IEntity,
		ISharedObject
	{
		Cascade.IDesignShape Shape { get; set; }
		IPropertyEntity ShapeProperty { get; }
		IMessage Message { get; }
		IPropertyEntity MessageProperty { get; }

		void UpdateShape();
	}
}
