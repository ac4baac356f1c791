/*
 * Encodes a custom normal as two shorts relative to a MeshLoopNormalSpace. The first short holds
 * the angle between the space's loop normal and the custom normal. The second holds the custom
 * normal's angle around the loop normal, measured from the space's reference vector. Each angle is
 * scaled against its reference angle: up to that angle it gives a positive short, beyond it a
 * negative one.
 */
using System;

using Ixbera.Base.Math;
using Ixbera.Main.Blender.Types;

using static Ixbera.Main.Blender.Utility.Function;

using MathFunction = Ixbera.Base.Math.Function;

namespace Ixbera.Main.Blender.Utility
{
    public static class NormalEncoder
    {
        #region Public methods

        /// <summary>
        /// 'Encode' custom split normals.
        /// </summary>
        /// <param name="normalSpace">
        /// <see cref="MeshLoopNormalSpace"/> structure to encode as a short array.
        /// </param>
        /// <param name="customLoopNormal">Custom loop normal.</param>
        /// <returns>Encoded normals as an array of shorts [2 bytes each].</returns>
        public static short[] Encode(MeshLoopNormalSpace normalSpace, Real3 customLoopNormal)
        {
            Real3 loopNormal = new Real3(normalSpace.LoopNormal[0], normalSpace.LoopNormal[1], normalSpace.LoopNormal[2]);

            // A near-zero custom normal, or one within 0.0001 of the loop normal, encodes as {0,
            // 0}.
            if (MathFunction.IsApproxZero(customLoopNormal, 0.0001) ||
                MathFunction.IsApproxEqual(loopNormal, customLoopNormal, 0.0001))
            {
                // Custom normal is the same as the auto-computed normals.
                return new short[2];
            }

            short[] encodedData = new short[2];
            double twoPi = 2.0 * System.Math.PI;

            double dot = MathFunction.ProductDot(loopNormal, customLoopNormal);
            Real3 xAxis = Real3.Zero;

            double beta = MathFunction.Arccos(MathFunction.Clamp(dot, -1, 1));
            double alpha = 0.0;

            // For example, beta 0.5 with ReferenceAngleAlpha 1.0 gives floor(0.5 * 32767 + 0.5) =
            // 16384, while a beta larger than the reference angle is scaled by the remaining turn
            // and comes out negative.
            if (beta > normalSpace.ReferenceAngleAlpha)
            {
                encodedData[0] = UnitFloatToShort(-((float)twoPi - (float)beta) / ((float)twoPi - normalSpace.ReferenceAngleAlpha));
            }
            else
            {
                encodedData[0] = UnitFloatToShort((float)beta / normalSpace.ReferenceAngleAlpha);
            }

            // Get custom normal from the space's Z transform.
            xAxis = loopNormal * -dot;
            // Subtracting the loop-normal component leaves the custom normal's projection onto the
            // plane perpendicular to the loop normal.
            xAxis += customLoopNormal;
            Real3 normPart = xAxis.Normalized;

            alpha = MathFunction.ProductDot(new Real3(normalSpace.ReferenceVector[0],
                                                      normalSpace.ReferenceVector[1],
                                                      normalSpace.ReferenceVector[2]), normPart);

            const double tooSmallThreshold = 0.9999;
            double angle = 0.0;

            // Here alpha is a cosine; at 0.9999 or above, the projection lies along the reference
            // vector, so angle stays 0 and the second short is 0.
            if (alpha < tooSmallThreshold)
            {
                // Apply the rotation around Z, to align reference vector with 'custom_lnor'.
                angle = MathFunction.Arccos(MathFunction.Clamp(alpha, -1, 1));

                // A negative component along OrthogonalVector means the rotation passes half a
                // turn, so the angle becomes 2π minus the arccos result.
                if (MathFunction.ProductDot(new Real3(normalSpace.OrthogonalVector[0],
                                                      normalSpace.OrthogonalVector[1],
                                                      normalSpace.OrthogonalVector[2]), xAxis) < 0.0)
                {
                    angle = twoPi - angle;
                }

                if (angle > normalSpace.ReferenceAngleBeta)
                {
                    encodedData[1] = UnitFloatToShort(-((float)twoPi - (float)angle) / ((float)twoPi - normalSpace.ReferenceAngleBeta));
                }
                else
                {
                    encodedData[1] = UnitFloatToShort((float)angle / normalSpace.ReferenceAngleBeta);
                }
            }
            else
            {
                encodedData[1] = UnitFloatToShort((float)angle / normalSpace.ReferenceAngleBeta);
            }

            return encodedData;
        }

        #endregion
    }
}
