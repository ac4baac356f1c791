using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.IO;
using Ixbera.Base.Math;
using Ixbera.Base.Serialization;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Geometry;
using Patterns = Ixbera.Main.Patterns;
using Ixbera.Main.Render;
using Ixbera.Main.Shading;
using Snap = Ixbera.Main.Snapshot;

namespace Ixbera.Main.Design
{
	/// <summary>
	/// Raised when the layout tree changes; the details come in the args.
	/// </summary>
	public delegate void LayoutTreeChangedHandler(object sender, LayoutTreeChangedArgs e);
}
