/*
 * Layer constants: Default and Model share zero, while Gizmo is 100.
 */
using System;

namespace Ixbera.Main.Engine
{
	public static class RenderLayer
	{
		public const UInt64 Default = 0;
		public const UInt64 Model = 0;
		public const UInt64 Gizmo = 100;
	}
}
