/*
 * Event arguments that carry one RegularRange, fixed at construction and read-only.
 */
using System;

namespace Ixbera.Main.Data
{
	public sealed class RegularFieldUpdateArgs : EventArgs
	{
		private readonly RegularRange _range;

		public RegularRange Range => _range;

		public RegularFieldUpdateArgs(RegularRange range)
		{
			_range = range;
		}
	}
}
