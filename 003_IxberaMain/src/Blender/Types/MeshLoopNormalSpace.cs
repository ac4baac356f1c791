/*
 * Builds a loop normal space in memory from a loop normal and two reference vectors, with no Read
 * or Write of its own. Init rejects inputs that lie nearly parallel to the normal. It then sets an
 * averaged angle from the normal and projects both vectors into the normal's plane to form a
 * reference axis and an orthogonal axis. Last, it measures the turn from the first vector to the
 * second in radians.
 */
using System.Collections.Generic;
using Ixbera.Base.Math;

namespace Ixbera.Main.Blender.Types {
    public sealed class MeshLoopNormalSpace {
        public float[] LoopNormal { get; private set; }
        public float[] ReferenceVector { get; private set; }
        public float[] OrthogonalVector { get; private set; }
        public float ReferenceAngleAlpha { get; set; }
        public float ReferenceAngleBeta { get; set; }
        public ulong Loops { get; set; }
        public byte Flags { get; set; }
        public ulong UserData { get; set; }

        private void Init(Real3 loopNormal, ref Real3 vecRef, ref Real3 vecOther, Stack<Real3> edges) {
            var pi2 = 2.0 * System.Math.PI;
            var vec = Real3.Zero;
            var pRatio = 0.0;
            var pRef = Function.ProductDot(vecRef, loopNormal);
            var pOther = Function.ProductDot(vecOther, loopNormal);
            var pEpsilon = 0.9999;
            // Dot products serve as cosines here, which holds only for unit-length inputs; on this
            // early return the three vector arrays stay null.
            if (Function.Abs(pRef) >= pEpsilon || Function.Abs(pOther) >= pEpsilon) {
                ReferenceAngleAlpha = 0.0f;
                ReferenceAngleBeta = 0.0f;
                if (edges != null) {
                    edges.Clear();
                }
                return;
            }
            LoopNormal = new float[] { (float)loopNormal.X1, (float)loopNormal.X2, (float)loopNormal.X3 };
            if (edges != null) {
                var angle = 0.0;
                var count = 0;
                // Pops every entry, so the caller's stack is empty afterwards; an empty but
                // non-null stack gives 0f divided by 0, which is NaN.
                while (edges.Count > 0) {
                    var edge = edges.Peek();
                    angle += Function.Arccos(Function.Clamp(Function.ProductDot(edge, loopNormal), -1.0, 1.0));
                    edges.Pop();
                    ++count;
                }
                ReferenceAngleAlpha = (float)angle / count;
            } else {
                ReferenceAngleAlpha = (float)((Function.Arccos(Function.Clamp(Function.ProductDot(vecRef, loopNormal), -1.0, 1.0)) + (Function.Arccos(Function.Clamp(Function.ProductDot(vecOther, loopNormal), -1.0, 1.0)))) / 2.0);
            }
            // Subtracting the normal's share removes the component along a unit normal, which
            // leaves vecRef in the normal's plane before it is normalized.
            vec = loopNormal * pRef;
            vecRef = vecRef - vec;
            var vecRef2 = vecRef.Normalized;
            ReferenceVector = new float[] { (float)vecRef2.X1, (float)vecRef2.X2, (float)vecRef2.X3 };
            vec = Function.ProductCross(loopNormal, vecRef2);
            var vecOrt = vec.Normalized;
            OrthogonalVector = new float[] { (float)vecOrt.X1, (float)vecOrt.X2, (float)vecOrt.X3 };
            vec = loopNormal * pOther;
            vecOther = vecOther - vec;
            vecOther = vecOther.Normalized;
            pRatio = Function.ProductDot(vecRef2, vecOther);
            if (pRatio < pEpsilon) {
                var angle = Function.Arccos(Function.Clamp(pRatio, -1.0, 1.0));
                // Example: normal (0,0,1), reference (1,0,0) and other (0,-1,0) give orthogonal
                // (0,1,0), pRatio 0 and angle π/2; other lies on the negative side, so beta is 2π
                // − π/2 = 3π/2.
                ReferenceAngleBeta = (float)(Function.ProductDot(vecOrt, vecOther) < 0.0 ? pi2 - angle : angle);
            } else {
                // Nearly aligned vectors count as a full turn rather than zero.
                ReferenceAngleBeta = (float)pi2;
            }
        }

        public MeshLoopNormalSpace(Real3 loopNormal, Real3 vecRef, Real3 vecOther, Stack<Real3> edges) {
            Init(loopNormal, ref vecRef, ref vecOther, edges);
        }
    }
}
