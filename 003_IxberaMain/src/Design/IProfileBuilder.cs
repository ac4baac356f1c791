/*
 * Declares a shared entity holding profile data, a design shape and a render mesh, plus an Update
 * call; Message is also exposed as a bindable entity property.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Design
{
	public interface IProfileBuilder:
		IEntity,
		ISharedObject
	{
		Data.IRenderMesh Mesh { get; set; }
		Cascade.IDesignShape Shape { get; set; }
		IProfileData Data { get; set; }
		IMessage Message { get; }
		IPropertyEntity MessageProperty { get; }
		void Update();
	}
}
