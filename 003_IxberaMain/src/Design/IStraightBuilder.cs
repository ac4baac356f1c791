/*
 * Extends IPatternBuilder with two main profiles, left and right ingate profiles and positions,
 * and an IngateLocation choosing None, Left, Right or Bilateral.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Design
{
	public interface IStraightBuilder:
		IPatternBuilder
	{
		IProfileData Profile0 { get; set; }
		IProfileData Profile1 { get; set; }
		IProfileData IngateProfileLeft { get; set; }
		IProfileData IngateProfileRight { get; set; }
		Real3 PositionLeft { get; set; }
		Real3 PositionRight { get; set; }
		IngateLocation IngateLocation { get; set; }
	}
}
