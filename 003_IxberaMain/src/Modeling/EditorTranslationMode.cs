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

namespace Ixbera.Main.Modeling
{
	/// <summary>
	/// Global is zero and is the default.
	/// </summary>
	public enum EditorTranslationMode : ulong
	{
		Global,
		Local
	}
}
