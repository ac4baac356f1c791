/*
 * Delegate signature for layout tree change notifications, passing the sender and
 * LayoutTreeChangedArgs.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Design
{
	public delegate void LayoutTreeChangedHandler(object sender, LayoutTreeChangedArgs e);
}
