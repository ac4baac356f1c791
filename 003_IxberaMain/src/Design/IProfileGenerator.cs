/*
 * Declares a native generator holding a configuration and a definition, with Generate taking no
 * arguments and returning nothing.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Design
{
	public interface IProfileGenerator:
		INativeEntity
	{
		IProfileConfiguration Configuration { get; set; }
		IProfileDefinition Definition { get; set; }
		void Generate();
	}
}
