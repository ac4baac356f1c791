/*
 * Enumerates ingate sides for IStraightBuilder; None is zero and the default, Bilateral naming
 * both sides.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Design
{
 public enum IngateLocation : ulong
 {
  None,
  Left,
  Right,
  Bilateral
 }
}
