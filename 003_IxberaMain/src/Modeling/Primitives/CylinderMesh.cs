/*
 * Builds a render mesh for a cylinder of a given radius and height, centred on the origin with its
 * axis along Z, either as a full ring or as a sector between two angles. The angles are turned
 * into a forward sweep in radians and sampled at a step set by the tessellation detail. Vertices
 * are laid out in a fixed order: bottom rim, bottom centre, top rim, top centre, then two lateral
 * rings with outward normals. Triangles and optional wireframe segments index into that list, with
 * duplicated vertices for the two flat cut faces of an open sector. The result goes to the mesh in
 * one call, or the mesh is cleared for degenerate input.
 */
using System;
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Main.Data;
using Function = Ixbera.Base.Math.Function;

namespace Ixbera.Main.Modeling.Primitives
{
    public static class CylinderMesh
    {
        #region Function

        /// <summary>
        /// Create a cylinder in oriented space.
        /// </summary>
        public static void Create( IRenderMesh mesh, double radius, double height, Real2 angle, Boolean closed, Boolean inverted, MeshTesselationDetail tesselationDetail, MeshWireframeDetail wireframeDetail )
        {
            // Degrees to radians.
            Double internalAngle1 = angle.X1 * Constant.DegToRad;
            Double internalAngle2 = angle.X2 * Constant.DegToRad;
            // Swapping the endpoints makes the sweep cover the complementary sector.
            if ( inverted )
            {
                var swap = internalAngle1;
                internalAngle1 = internalAngle2;
                internalAngle2 = swap;
            }

            // Shifting the start back one turn keeps the sweep running forward from start to end.
            // Example: (300°, 60°) gives a start of −60° and a sweep of 120°. The inverted default
            // (0°, 270°) swaps to (270°, 0°) and becomes −90° to 0°, a 90° sweep.
            if ( internalAngle2 < internalAngle1 )
            {
                internalAngle1 -= Constant.TwoPi;
            }

            // Non-positive height or radius, or an open sector with a zero sweep, leaves an empty
            // mesh.
            if ( height < 0 || Function.IsApproxZero( height ) || 
                 radius < 0 || Function.IsApproxZero( radius ) || ( !closed && Function.IsApproxEqual( internalAngle1, internalAngle2 ) ) )
            {
                mesh.Clear( );
                return;
            }

            // factor is the number of segments in a full turn, and unlisted detail values fall
            // back to 64. multiplier is the number of lateral rings: bottom and top.
            UInt32 factor = 0;
            UInt32 multiplier = 2u;

            switch ( tesselationDetail )
            {
                case MeshTesselationDetail.Lowest: factor = 16u; break;
                case MeshTesselationDetail.Low: factor = 32u; break;
                case MeshTesselationDetail.Medium: factor = 64u; break;
                case MeshTesselationDetail.High: factor = 128u; break;
                case MeshTesselationDetail.Highest: factor = 256u; break;

                default: factor = 64u; break;
            }

            /* Determine radial vectors */
            var radiusVectors = new List<Real3>( );
            // radiusIndices holds outline positions where vertical wireframe edges are drawn in an
            // open sector.
            var radiusIndices = new List<UInt64>( 4 );

            // Angular step; for 64 segments it is 2π/64, that is 5.625°.
            Double scale = Constant.TwoPi / factor;
            
            // outlineIndex holds the sampled angles in radians, in sweep order.
            var outlineIndex = new List<Double>( );
            
            if ( !closed )
            {
                // First grid multiple of scale strictly after the start. A grid point equal to the
                // start is skipped because the start itself is added explicitly.
                var iterateFromA = (Int64)Function.Ceiling( internalAngle1 / scale );

                if ( Function.IsApproxEqual( iterateFromA * scale, internalAngle1 ) )
                {
                    ++iterateFromA;
                }

                // Likewise, the last grid multiple strictly before the end.
                var iterateUntilB = (Int64)Function.Floor( internalAngle2 / scale );

                if ( Function.IsApproxEqual( iterateUntilB * scale, internalAngle2 ) )
                {
                    --iterateUntilB;
                }

                // Grid points plus the two endpoints. For the default sector 0° to 270° at 64
                // segments, the iterators run from 1 through 47, so there are 47 + 2 = 49 angles.
                outlineIndex.Capacity = (Int32)( iterateUntilB - iterateFromA + 3 );

                outlineIndex.Add( internalAngle1 );

                for ( var iterator = iterateFromA; iterator <= iterateUntilB; ++iterator )
                {
                    var value = iterator * scale;
                    outlineIndex.Add( value );

                    // A vertical edge goes at each quarter-turn grid point (iterator divisible by
                    // factor / 4) that lies more than 0.785 radians (45°) inside both ends. For
                    // the default sector these are 90° and 180°, at outline positions 16 and 32.
                    if ( iterator % ( factor / 4 ) != 0 || internalAngle1 + 0.7853981633974483 >= value || internalAngle2 - 0.7853981633974483 <= value )
                    {
                        continue;
                    }

                    // Stores the position within outlineIndex rather than the iterator, because
                    // the rim vertices follow that order.
                    radiusIndices.Add( ( (UInt64)outlineIndex.Count - 1 ) );
                }

                outlineIndex.Add( internalAngle2 );

            }
            else
            {
                // A closed ring samples factor evenly spaced angles from 0 and does not repeat the
                // start; the triangles and lines below wrap with a modulo instead.
                outlineIndex.Capacity = (Int32)factor;

                for ( ulong iterator = 0; iterator < factor; ++iterator )
                {
                    outlineIndex.Add( iterator * scale );
                }

                // Four quarter-turn positions, for example 0, 16, 32 and 48 for 64 segments.
                for ( ulong iterator = 0; iterator < 4; ++iterator )
                {
                    radiusIndices.Add( iterator * ( factor / 4u ) );
                }
            }

            var outlineCount = (UInt64)outlineIndex.Count;
            radiusVectors.Capacity = (Int32)outlineCount;

            for ( var index = 0; index < outlineIndex.Count; ++index )
            {
                // Rotating +X about the Z axis gives the unit direction of each sampled angle in
                // the XY plane.
                radiusVectors.Add( Base.Math.Quaternion.FromAxisAngle( Real3.PositiveX3, outlineIndex[index] ) * Real3.PositiveX1 );
            }

            // These are preallocation sizes only; the lists grow if the counts differ.
            var shellVertex = new List<Real3>( (Int32)multiplier * radiusVectors.Count );
            var shellNormal = new List<Real3>( (Int32)multiplier * radiusVectors.Count );
            var shellPolyline = new List<Natural2>( ( wireframeDetail == MeshWireframeDetail.None ) ? 0 : 2 * radiusVectors.Count + 7 );
            var shellTriangle = new List<Natural3>( 2 * ( (Int32)multiplier + 1 ) * radiusVectors.Count + 4 );

            // Vertex layout for n outline points: bottom rim 0 to n−1, bottom centre n, top rim
            // n+1 to 2n, top centre 2n+1, and lateral rings from 2n+2. For n = 49 that is 0–48,
            // 49, 50–98, 99 and 100–197.
            var inferiorPosition = (UInt64)shellVertex.Count;

            for ( var radiusIndex = 0; radiusIndex < radiusVectors.Count; ++radiusIndex )
            {
                shellVertex.Add( radiusVectors[radiusIndex] * radius + new Real3( 0, 0, -height / 2.0 ) );
                shellNormal.Add( Real3.NegativeX3 );
            }

            // inferiorCenter is the last bottom rim vertex, at the end angle of the sweep.
            var inferiorCenter = (UInt64)shellVertex.Count - 1u;

            /* Central vertex of base */
            shellVertex.Add( new Real3( 0, 0, -height / 2.0 ) );
            shellNormal.Add( Real3.NegativeX3 );

            // superiorCenter indexes the bottom centre vertex added just above.
            var superiorCenter = (UInt64)shellVertex.Count - 1u;

            var superiorOffset = (UInt64)shellVertex.Count;

            /* Lateral base ring vertex */
            for ( var radiusIndex = 0; radiusIndex < radiusVectors.Count; ++radiusIndex )
            {
                shellVertex.Add( radiusVectors[radiusIndex] * radius + new Real3( 0, 0, +height / 2.0 ) );
                shellNormal.Add( Real3.PositiveX3 );
            }

            // superiorPosition is the last top rim vertex, and superiorCenterIndex below is the
            // top centre.
            var superiorPosition = (UInt64)shellVertex.Count - 1u;

            shellVertex.Add( new Real3( 0, 0, +height / 2.0 ) );
            shellNormal.Add( Real3.PositiveX3 );

            var superiorCenterIndex = (UInt64)shellVertex.Count - 1u;
            
            // latOffset is where the lateral rings start. They repeat the rim points with side
            // normals, so caps and wall each keep their own normals at the rim.
            var sizeRingVector = (UInt64)radiusVectors.Count;
            var latOffset = (UInt64)shellVertex.Count;

            for ( var iterator = 0ul; iterator < multiplier; ++iterator )
            {
                // iterator 0 gives z = −h/2 and iterator 1 gives z = +h/2.
                var height2 = iterator * height;

                for ( UInt64 iterator2 = 0u; iterator2 < (UInt64)radiusVectors.Count; ++iterator2 )
                {
                    var radii2 = radiusVectors[(Int32)iterator2] * radius;

                    shellVertex.Add( new Real3( radii2.X1, radii2.X2, height2 - height / 2.0 ) );

                    /* Determine normal perpendicular to surface */
                    var normalShell = Function.ProductCross( shellVertex[(Int32)( superiorOffset + iterator2 )] - shellVertex[(Int32)( inferiorPosition + iterator2 )],
                                                             Function.ProductCross( shellVertex[(Int32)( inferiorPosition + iterator2 )],
                                                             Real3.PositiveX3 ) ).Normalized;
                    
                    // The vertical edge (0, 0, h) crossed with the tangent r × Z = (y, −x, 0)
                    // reduces to (hx, hy, 0), so the normalized result is the outward horizontal
                    // direction.
                    shellNormal.Add( normalShell );
                }
            }

            if ( !closed )
            {
                // First cut face: a quad at the start angle through the bottom rim, top rim, top
                // centre and bottom centre. The corners are copied into new vertices so the flat
                // face carries its own normal.
                var inferiorTemporaryX = shellVertex[(Int32)inferiorPosition];
                var superiorTemporaryX = shellVertex[(Int32)superiorOffset];
                var superiorTemporaryY = shellVertex[(Int32)superiorCenterIndex];
                var inferiorTemporaryY = shellVertex[(Int32)superiorCenter];

                var normalTemporary = Real3.Zero;

                if ( Function.IsApproxZero( radius ) )
                {
                    normalTemporary = Function.ProductCross( inferiorTemporaryX - superiorTemporaryY, inferiorTemporaryX - superiorTemporaryX ).Normalized;
                }
                else
                {
                    // The face normal is the rim's vertical edge crossed with the direction from
                    // the rim to the axis.
                    normalTemporary = Function.ProductCross( superiorTemporaryX - inferiorTemporaryX, inferiorTemporaryY - inferiorTemporaryX ).Normalized;
                }

                var absoluteIndex = (UInt64)shellVertex.Count;

                shellVertex.Add( inferiorTemporaryX );
                shellNormal.Add( normalTemporary );

                shellVertex.Add( superiorTemporaryX );
                shellNormal.Add( normalTemporary );

                shellVertex.Add( superiorTemporaryY );
                shellNormal.Add( normalTemporary );

                shellVertex.Add( inferiorTemporaryY );
                shellNormal.Add( normalTemporary );

                // Two triangles fanned from the first of the four copies.
                shellTriangle.Add( new Natural3( absoluteIndex, absoluteIndex + 1u, absoluteIndex + 2u ) );
                shellTriangle.Add( new Natural3( absoluteIndex, absoluteIndex + 2u, absoluteIndex + 3u ) );

                /* If MeshWireframeDetail is not MeshWireframeDetail.None */
                if ( wireframeDetail != 0 )
                {
                    // The outline of the cut face as four closed edges.
                    shellPolyline.Add( new Natural2( absoluteIndex    , absoluteIndex + 1u ) );
                    shellPolyline.Add( new Natural2( absoluteIndex + 1u, absoluteIndex + 2u ) );
                    shellPolyline.Add( new Natural2( absoluteIndex + 2u, absoluteIndex + 3u ) );
                    shellPolyline.Add( new Natural2( absoluteIndex + 3u, absoluteIndex ) );
                }

                // Second cut face at the end angle, built from the last rim vertex of each cap.
                inferiorTemporaryX = shellVertex[(Int32)inferiorCenter];
                superiorTemporaryX = shellVertex[(Int32)superiorPosition];
                superiorTemporaryY = shellVertex[(Int32)superiorCenterIndex];
                inferiorTemporaryY = shellVertex[(Int32)superiorCenter];

                if ( Function.IsApproxZero( radius ) )
                {
                    normalTemporary = Function.ProductCross( inferiorTemporaryX - superiorTemporaryX, inferiorTemporaryX - superiorTemporaryY ).Normalized;
                }
                else
                {
                    normalTemporary = Function.ProductCross( inferiorTemporaryY - inferiorTemporaryX, superiorTemporaryX - inferiorTemporaryX ).Normalized;
                }

                absoluteIndex = (UInt64)shellVertex.Count;

                shellVertex.Add( inferiorTemporaryX );
                shellNormal.Add( normalTemporary );

                shellVertex.Add( superiorTemporaryX );
                shellNormal.Add( normalTemporary );

                shellVertex.Add( superiorTemporaryY );
                shellNormal.Add( normalTemporary );

                shellVertex.Add( inferiorTemporaryY );
                shellNormal.Add( normalTemporary );

                // The vertex order is reversed relative to the first face, so the two cut faces
                // point opposite ways.
                shellTriangle.Add( new Natural3( absoluteIndex, absoluteIndex + 2u, absoluteIndex + 1u ) );
                shellTriangle.Add( new Natural3( absoluteIndex, absoluteIndex + 3u, absoluteIndex + 2u ) );

                /* If MeshWireframeDetail is not MeshWireframeDetail.None */
                if ( wireframeDetail != 0 )
                {
                    shellPolyline.Add( new Natural2( absoluteIndex,     absoluteIndex + 1u ) );
                    shellPolyline.Add( new Natural2( absoluteIndex + 1, absoluteIndex + 2u ) );
                    shellPolyline.Add( new Natural2( absoluteIndex + 3u, absoluteIndex ) );
                }

                /* Fill in base */
                for ( UInt64 iterator = 0u; iterator < outlineCount; ++iterator )
                {
                    // Bottom cap as a fan around the bottom centre (superiorCenter), one triangle
                    // per adjacent rim pair.
                    shellTriangle.Add( new Natural3( inferiorPosition + iterator, superiorCenter, inferiorPosition + iterator + 1u ) );
                }

                for ( UInt64 iterator = 0u; iterator < sizeRingVector; ++iterator )
                {
                    // The top cap fan puts the centre first, the reverse of the bottom fan's
                    // order, so the caps face away from each other.
                    shellTriangle.Add( new Natural3( superiorCenterIndex, superiorOffset + iterator, superiorOffset + iterator + 1u ) );
                }

                /* Fill in shell */
                var quadrupleFactor = (UInt64)radiusVectors.Count;

                // One band between consecutive lateral rings, which is a single band with two
                // rings. Each band has two triangles per segment and no wrap, because an open
                // sector ends at its cut faces.
                for ( var surface = 0u; surface < multiplier - 1u; ++surface )
                {
                    for ( var position = 0u; position < outlineCount - 1u; ++position )
                    {
                        // Segment p joins bottom ring vertices p and p+1 with top ring vertices p
                        // and p+1. With latOffset 100 and n = 49, p = 0 gives (150, 100, 101) and
                        // (149, 100, 150).
                        var higherLeft = new Natural3( latOffset + ( surface + 1u ) * quadrupleFactor + position + 1u, latOffset + ( surface    ) * quadrupleFactor + position      , latOffset + ( surface ) * quadrupleFactor + position + 1u );
                        var lowerRight = new Natural3( latOffset + ( surface + 1u ) * quadrupleFactor + position     , latOffset + ( surface    ) * quadrupleFactor + position      , latOffset + ( surface + 1u ) * quadrupleFactor + position + 1u );

                        shellTriangle.Add( new Natural3( higherLeft.N1, higherLeft.N2, higherLeft.N3 ) );
                        shellTriangle.Add( new Natural3( lowerRight.N1, lowerRight.N2, lowerRight.N3 ) );
                    }
                }

                /* If MeshWireframeDetail is not MeshWireframeDetail.None */
                if ( wireframeDetail != 0 )
                {
                    for ( var iterator = 0u; iterator < (UInt64)outlineCount; ++iterator )
                    {
                        // Rim edges of the bottom cap, followed by those of the top cap.
                        shellPolyline.Add( new Natural2( inferiorPosition + iterator, inferiorPosition + iterator + 1u ) );
                    }

                    for ( var iterator = 0u; iterator < (UInt64)sizeRingVector; ++iterator )
                    {
                        shellPolyline.Add( new Natural2( superiorOffset + iterator, superiorOffset + iterator + 1u ) );
                    }

                    // Vertical edges from the bottom rim to the top rim at the quarter positions
                    // chosen earlier.
                    foreach ( var iterator in radiusIndices )
                    {
                        shellPolyline.Add( new Natural2( inferiorPosition + iterator, superiorOffset + iterator ) );
                    }
                }
            }
            else
            {
                for ( var iterator = 0ul; iterator < (UInt64)outlineCount; ++iterator )
                {
                    // In a closed ring, (i + 1) % n links the last rim vertex back to the first,
                    // which closes each fan.
                    shellTriangle.Add( new Natural3( inferiorPosition + iterator, superiorCenter, inferiorPosition + ( iterator + 1u ) % (UInt64)outlineCount ) );
                }

                for ( var iterator = 0ul; iterator < (UInt64)sizeRingVector; ++iterator )
                {
                    shellTriangle.Add( new Natural3( superiorCenterIndex, superiorOffset + iterator, superiorOffset + ( iterator + 1u ) % (UInt64)sizeRingVector ) );
                }

                /* Fill in shell */
                UInt64 amountTriangle = (UInt64)radiusVectors.Count;

                // The same band as in the open case, with position n−1 wrapping to 0 so the wall
                // closes.
                for ( var surface = 0u; surface < multiplier - 1u; ++surface )
                {
                    for ( var position = 0u; position < (UInt64)outlineCount; ++position )
                    {
                        var higherLeft = new Natural3( latOffset + ( surface + 1u ) * amountTriangle + ( position + 1u ) % (UInt64)outlineCount, latOffset + ( surface ) * amountTriangle + position, latOffset + ( surface ) * amountTriangle + ( position + 1u ) % (UInt64)outlineCount );
                        var lowerRight = new Natural3( latOffset + ( surface + 1u ) * amountTriangle + position, latOffset + ( surface ) * amountTriangle + position, latOffset + ( surface + 1u ) * amountTriangle + ( position + 1u ) % (UInt64)outlineCount );

                        shellTriangle.Add( new Natural3( higherLeft.N1, higherLeft.N2, higherLeft.N3 ) );
                        shellTriangle.Add( new Natural3( lowerRight.N1, lowerRight.N2, lowerRight.N3 ) );
                    }
                }

                /* If MeshWireframeDetail is not MeshWireframeDetail.None */
                if ( wireframeDetail != 0 )
                {
                    for ( var iterator = 0ul; iterator < (UInt64)outlineCount; ++iterator )
                    {
                        shellPolyline.Add( new Natural2( inferiorPosition + iterator, inferiorPosition + ( iterator + 1u ) % (UInt64)outlineCount ) );
                    }

                    for ( var iterator = 0ul; iterator < (UInt64)sizeRingVector; ++iterator )
                    {
                        shellPolyline.Add( new Natural2( superiorOffset + iterator, superiorOffset + ( iterator + 1u ) % (UInt64)sizeRingVector ) );
                    }

                    for ( var iterator = 0ul; iterator < (UInt64)outlineCount; ++iterator )
                    {
                        // Vertical edges appear only at quarter turns: 0, 16, 32 and 48 for 64
                        // segments.
                        if ( iterator % ( factor / 4 ) != 0 )
                        {
                            continue;
                        }
                         
                        shellPolyline.Add( new Natural2( inferiorPosition + iterator, superiorOffset + iterator ) );
                    }
                }
            }

            /* Ship results to caching mesh */
            if ( shellTriangle.Count > 0 && shellPolyline.Count > 0 )
            {
                // When both triangles and lines exist, the full data is sent. A wireframe detail
                // of None leaves the line list empty, so that case falls through to the
                // surface-only call below.
                mesh.SetData( (UInt64)shellVertex.Count, (UInt64)shellPolyline.Count, (UInt64)shellTriangle.Count, shellVertex.ToArray( ), shellNormal.ToArray( ), shellPolyline.ToArray( ), shellTriangle.ToArray( ) );
                
                return;
            }

            /* If surface only */
            if ( shellTriangle.Count > 0 )
            {
                mesh.SetSurfaceData( (UInt64)shellVertex.Count, (UInt64)shellTriangle.Count, shellVertex.ToArray( ), shellNormal.ToArray( ), shellTriangle.ToArray( ) );

                return;
            }

            /* As a last resort */
            mesh.Clear( );
        }

        #endregion
    }
}
