/*
 * Fills an IRenderMesh with a cone or truncated cone around the X3 axis, with radius.X1 for the
 * ring at z = −height/2 and radius.X2 for the ring at z = +height/2. Create first normalises the
 * radii and angles, and clears the mesh when the input is degenerate. It then builds a list of
 * ring angles, either a partial arc when not closed or a full turn when closed, turns each angle
 * into a unit direction and stacks numLayers rings of vertices from these directions. Lateral
 * triangles, flat side walls for an open arc, end-cap fans and optional wireframe edges are all
 * appended to shared vertex, normal, face and edge lists. Indices into those lists depend on the
 * order of appending, and the finished lists are handed to the mesh at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixbera.Base.Math;
using Ixbera.Main.Data;


namespace Ixbera.Main.Modeling.Primitives
{
    /// <summary>
    /// Holds no fields, so each call builds its geometry in local lists and nothing carries over
    /// between calls.
    /// </summary>
    public static class ConeMesh
    {
        #region == Methods ==  

        /// <summary>
        /// Angles are in degrees. When closed is true, angle and inverted have no effect and a full
        /// revolution is built. A zero or negative height, two radii that are both zero or
        /// negative, or an open cone whose two angles are equal clears the mesh instead of building
        /// anything.
        /// </summary>
        public static void Create(IRenderMesh mesh, Real2 radius, Real2 angle, double height, bool closed, bool inverted, MeshTesselationDetail tesselationDetail, MeshWireframeDetail wireframeDetail)
        {
            // Near-zero radii are snapped to exactly 0 so that the later "> 0d" tests, which
            // choose the apex and cap branches, treat them as a point on the axis rather than a
            // tiny ring.
            if (Function.IsApproxZero(radius.X1))
            {
                radius = new Real2(0d, radius.X2);
            }
            if (Function.IsApproxZero(radius.X2))
            {
                radius = new Real2(radius.X1, 0d);
            }

            // Calculate RAD angle
            double angle1 = angle.X1 * (Math.PI / 180d);
            double angle2 = angle.X2 * (Math.PI / 180d);
            // Swapping the ends selects the complementary arc. For example, (0, 90) becomes 1.571
            // to 0, and the wrap below turns this into −4.712 to 0, which is the remaining 270
            // degrees.
            if (inverted)
            {
                double tmp = angle1;
                angle1 = angle2;
                angle2 = tmp;
            }
            // The arc always runs upward from angle1 to angle2, so a start that lies past the end
            // is moved back one full turn. For example, (270, 90) gives 4.712 and 1.571, and
            // angle1 becomes −1.571, which is a 180 degree arc through zero.
            if (angle2 < angle1)
            {
                angle1 -= 2d * Math.PI;
            }

            // Test for primitive empty condition.
            if (
                height < 0d || Function.IsApproxZero(height) ||
                (
                   (radius.X1 < 0d || Function.IsApproxZero(radius.X1)) &&
                   (radius.X2 < 0d || Function.IsApproxZero(radius.X2))
                ) ||
                (!closed && Function.IsApproxEqual(angle.X1, angle.X2))
            )
            {
                // Clear primitive.
                mesh.Clear();
                // The open-arc test compares the raw degree values before any swap or wrap, so an
                // input of (0, 360) is not caught here and builds a full-turn arc with two
                // coincident end walls.
                return;
            }

            // Calculate number sectors.
            ulong numSegments = 0;
            // numSegments sets the angular step of a full turn and numLayers the number of rings
            // stacked along the height. Each detail level doubles both, and any unlisted value
            // falls back to the Medium pair.
            ulong numLayers = 0;

            // Select tesselation number per tesselation detail.
            switch (tesselationDetail)
            {
                case MeshTesselationDetail.Lowest:

                    numSegments = 16;
                    numLayers = 8;
                    break;

                case MeshTesselationDetail.Low:

                    numSegments = 32;
                    numLayers = 16;
                    break;

                case MeshTesselationDetail.Medium:

                    numSegments = 64;
                    numLayers = 32;
                    break;

                case MeshTesselationDetail.High:

                    numSegments = 128;
                    numLayers = 64;
                    break;

                case MeshTesselationDetail.Highest:

                    numSegments = 256;
                    numLayers = 128;
                    break;

                default:

                    numSegments = 64;
                    numLayers = 32;
                    break;
            }

            // Calculate angular sector delta.
            List<Real3> segmentPlanePositionList = new List<Real3>();

            // Points that build each sector.
            List<ulong> segmentListRadialIndex = new List<ulong>(4);

            // Sector angular interval.
            double dtheta = (2d * Math.PI) / numSegments;
            // Holds the ring angles in radians in increasing order. Its count becomes numVertices,
            // the number of vertices per ring, and an angle's position in this list is the column
            // index used on every layer.
            List<double> angleList = new List<double>();

            // Open cone.
            if (!closed)
            {
                // Calculate start and end indices.
                long i1 = (long)Function.Ceiling(angle1 / dtheta);
                // i1 is the first multiple of dtheta strictly after angle1. When angle1 sits
                // exactly on the grid that multiple is skipped, because angle1 itself is added as
                // the first entry and would otherwise appear twice. With 64 segments and an arc
                // from 0 to 90 degrees, i1 goes from 0 to 1.
                if (Function.IsApproxEqual(i1 * dtheta, angle1))
                {
                    i1++;
                }
                long i2 = (long)Function.Floor(angle2 / dtheta);
                // In the same way, i2 is the last multiple strictly before angle2. Since 90
                // degrees is 16 × dtheta, i2 drops to 15, and the list becomes 0, steps 1 to 15,
                // then π/2, for 17 entries.
                if (Function.IsApproxEqual(i2 * dtheta, angle2))
                {
                    i2--;
                }

                // Reserves room for i2 − i1 + 1 interior angles plus the two exact ends. An arc
                // narrower than one step leaves i2 below i1: 0 to 3 degrees gives i1 = 1 and i2 =
                // 0, the loop does not run, and the list holds only the two ends.
                angleList.Capacity = (int)(i2 - i1 + 3);
                angleList.Add(angle1);
                for (long i = i1; i <= i2; i++)
                {
                    double segmentAngle = i * dtheta;

                    angleList.Add(segmentAngle);

                    // Notches on 90 degree intervals.

                    // Multiple of 90 degrees.
                    if (i % (long)(numSegments / 4) == 0)
                    {
                        // Does it lay withing the arc.
                        if (angle1 + (0.25d * Math.PI) < segmentAngle && angle2 - (0.25d * Math.PI) > segmentAngle)
                        {
                            // A notch is recorded only on a multiple of 90 degrees that lies more
                            // than 45 degrees inside both ends. The stored value is the column
                            // index of the angle just added, which later becomes a bottom-to-top
                            // wireframe line.
                            segmentListRadialIndex.Add((ulong)angleList.Count - 1);
                        }
                    }
                }
                // angle2 is appended exactly, so the last column ends on the requested angle even
                // when that angle is off the grid.
                angleList.Add(angle2);
            }
            // Closed cone.
            else
            {
                // A full ring starts at angle 0 and stops one step short of 2π, because the
                // wrapping faces below join the last column back to column 0.
                angleList.Capacity = (int)numSegments;
                for (ulong i = 0; i < (ulong)numSegments; i++)
                {
                    angleList.Add(i * dtheta);
                }

                // Notches on 90 degree intervals.
                for (ulong i = 0; i < 4; i++)
                {
                    // Notch columns sit at 0, 90, 180 and 270 degrees, which are indices 0, 16, 32
                    // and 48 with 64 segments.
                    segmentListRadialIndex.Add((i * numSegments) / 4);
                }
            }

            // Plane angular positions.
            ulong numVertices = (ulong)angleList.Count;

            segmentPlanePositionList.Capacity = (int)numVertices;
            for (int i = 0; i < angleList.Count; i++)
            {
                // Each column gets a unit direction made by rotating PositiveX1 about PositiveX3
                // by the column angle. Every ring scales these same directions by its own radius.
                segmentPlanePositionList.Add(
                    Quaternion.FromAxisAngle(Real3.PositiveX3, angleList[i]) * Real3.PositiveX1
                );
            }

            // Calculate number of vertices to create.
            ulong numVerticesToCreate = numLayers * (ulong)numVertices;

            // Closed closed edges.
            if (!closed)
            {
                // Increment for each open radial.
                if (radius.X1 > 0d && radius.X2 > 0d)
                {
                    // This total, and the face and edge totals below, only set the initial list
                    // capacities. The lists still grow if more items are appended.
                    numVerticesToCreate += 2 * (numVertices + 1) + 8;
                }
                else
                {
                    numVerticesToCreate += (numVertices + 1) + 6;
                }
            }
            // Open closed edges.
            else
            {
                // Increment for each open or closed radial.
                if (radius.X1 > 0d)
                {
                    numVerticesToCreate += numVertices + 1;
                }

                if (radius.X2 > 0d)
                {
                    numVerticesToCreate += numVertices + 1;
                }
            }

            // Calculate number of faces to create.
            ulong numFacesToCreate = 0;

            // Closed closed edges.
            if (!closed)
            {
                // Each of the numLayers − 1 bands between neighbouring rings holds two triangles
                // per pair of adjacent columns. An open arc has numVertices − 1 such pairs.
                numFacesToCreate += ((numLayers - 1) * ((numVertices - 1) * 2));

                if (radius.X1 > 0d && radius.X2 > 0d)
                {
                    numFacesToCreate += 2 * (numVertices - 1) + 4;
                }
                else
                {
                    numFacesToCreate += ((numVertices - 1) + 2);
                }
            }
            // Open closed edges.
            else
            {
                // A closed ring wraps around, so every one of its numVertices columns starts a
                // pair, including the last one, which pairs with column 0.
                numFacesToCreate += ((numLayers - 1) * numVertices * 2);

                // Increment for each open or closed radial.
                if (radius.X1 > 0d)
                {
                    numFacesToCreate += numVertices;
                }

                if (radius.X2 > 0d)
                {
                    numFacesToCreate += numVertices;
                }
            }

            // Calculate number of edges to create.
            ulong numEdgesToCreate = 0;

            // Detail wireframe.
            if (wireframeDetail != MeshWireframeDetail.None)
            {
                numEdgesToCreate += (ulong)segmentListRadialIndex.Count;

                // Open closed edges.
                if (!closed)
                {
                    if (radius.X1 > 0d && radius.X2 > 0d)
                    {
                        numEdgesToCreate += 2 * (numVertices - 1) + 7;
                    }
                    else
                    {
                        numEdgesToCreate += (numVertices - 1) + 5;
                    }
                }
                // Closed closed edges.
                else
                {
                    numEdgesToCreate += 4;

                    // Increment for each open or closed radial.
                    if (radius.X1 > 0d && radius.X2 > 0d)
                    {
                        numEdgesToCreate += 2 * numVertices;
                    }
                    else
                    {
                        numEdgesToCreate += numVertices;
                    }
                }
            }

            // Create containers with the appropiate amount of memory reserved.
            List<Real3> vertexList = new List<Real3>((int)numVerticesToCreate);
            List<Real3> normalList = new List<Real3>((int)numVerticesToCreate);
            List<Natural3> faceList = new List<Natural3>((int)numFacesToCreate);
            List<Natural2> edgeList = new List<Natural2>((int)numEdgesToCreate);

            // Plane vertex offsets.
            ulong plane1offset = 0;
            // Vertices are stored layer by layer, with column j of layer i at index i ×
            // numVertices + j. These four values are the first and last column of the bottom ring
            // and of the top ring, which the normals and side walls read. With 17 columns and 32
            // layers they are 0, 16, 527 and 543.
            ulong plane1truictator = numVertices - 1;
            ulong plane2offset = (numLayers - 1) * numVertices;
            ulong plane2truictator = numLayers * numVertices - 1;

            // One opened and one closed radial.
            if (radius.X1 > 0d && radius.X2 > 0d)
            {
                // Calculate truncated edges.
                double α = Function.Tan(Function.Angle(new Real3(-radius.X1, 0, 0), new Real3(radius.X2 - radius.X1, 0, height)));
                // α is the tangent of the angle between the inward radial (−r1, 0, 0) and the
                // slant (r2 − r1, 0, height), which equals height / (r1 − r2). The per-layer
                // radius (max − z)/α = r1 − z/α therefore runs linearly from r1 to r2. With r1 =
                // 2, r2 = 1 and height = 4: α = 4, max = 8, the radius is 2 at z = 0 and 1 at z =
                // 4.
                double max = α * radius.X1;

                // Create vertices per plane.
                for (ulong i = 0; i < numLayers; i++)
                {
                    // z steps from 0 to height across the rings. Dividing by numLayers − 1 places
                    // the last ring exactly at height.
                    double z = i * height / (numLayers - 1);
                    double scale = (max - z) / α;

                    // Create segments loop.
                    for (ulong j = 0; j < numVertices; j++)
                    {
                        Real3 vertexPosition = segmentPlanePositionList[(int)j] * scale + new Real3(0, 0, -height / 2d);

                        // Only X1 and X2 of the scaled direction are kept. The height is rebuilt
                        // as z − height/2, so the rings span −height/2 to +height/2.
                        vertexList.Add(new Real3(vertexPosition.X1, vertexPosition.X2, z - height / 2d));
                    }
                }

                // Create normal list.
                for (ulong j = 0; j < numLayers; j++)
                {
                    for (ulong i = 0; i < numVertices; i++)
                    {
                        // The normal is the cross product of the slant (from a bottom vertex to
                        // the top vertex of the same column) with the horizontal tangent at that
                        // bottom vertex, which gives a vector perpendicular to the side. It
                        // depends only on the column, so every layer repeats the same numVertices
                        // normals and normal k stays aligned with vertex k.
                        Real3 normal = Function.ProductCross(
                            vertexList[(int)(plane2offset + i)] - vertexList[(int)(plane1offset + i)],
                            Function.ProductCross(vertexList[(int)(plane1offset + i)], Real3.PositiveX3)
                        ).Normalized;

                        // Add normal.
                        normalList.Add(normal);
                    }
                }
            }
            // Only one plane has a closed radial.
            else if (radius.X2 > 0d)
            {
                // Calculate truncated edges.
                double area = radius.X2 / height;

                // Create vertices per plane.
                for (ulong i = 0; i < numLayers; i++)
                {
                    double z = i * height / (numLayers - 1);
                    // Here radius.X1 is not positive, so the bottom ring collapses onto the axis
                    // and the radius grows linearly to radius.X2. For example, with r2 = 3 and
                    // height = 6, area = 0.5 and the middle ring at z = 3 has radius 1.5.
                    double scaleRadial = area * z;

                    // Create segments loop.
                    for (ulong j = 0; j < numVertices; j++)
                    {
                        Real3 vertexPosition = segmentPlanePositionList[(int)j] * scaleRadial + new Real3(0, 0, -height / 2d);

                        vertexList.Add(new Real3(vertexPosition.X1, vertexPosition.X2, z - height / 2d));
                    }
                }

                // Create normal list.
                for (ulong j = 0; j < numLayers; j++)
                {
                    for (ulong i = 0; i < numVertices; i++)
                    {
                        // The tangent is taken at the top vertex, because every bottom vertex lies
                        // on the axis, where crossing with PositiveX3 would give a zero vector.
                        Real3 normal = Function.ProductCross(
                            vertexList[(int)(plane2offset + i)] - vertexList[(int)(plane1offset + i)],
                            Function.ProductCross(vertexList[(int)(plane2offset + i)], Real3.PositiveX3)
                        ).Normalized;

                        // Add normal.
                        normalList.Add(normal);
                    }
                }
            }
            // None of the planes have radials.
            else
            {
                // Calculate truncated edges.
                double α = Function.Tan(Function.Angle(new Real3(-radius.X1, 0, 0), new Real3(radius.X2 - radius.X1, 0, height)));
                // Reached when radius.X2 is not positive; the empty test then guarantees that
                // radius.X1 is. With radius.X2 at 0, α = height / r1 and max = height, so the
                // radius shrinks from r1 down to 0 at the top.
                double max = α * radius.X1;

                // Create vertices per plane.
                for (ulong i = 0; i < numLayers; i++)
                {
                    double z = i * height / (numLayers - 1);
                    double scale = (max - z) / α;

                    // Create segments loop.
                    for (ulong j = 0; j < numVertices; j++)
                    {
                        Real3 vertexPosition = segmentPlanePositionList[(int)j] * scale;

                        vertexList.Add(new Real3(vertexPosition.X1, vertexPosition.X2, z - height / 2d));
                    }
                }

                // Create normal list.
                for (ulong j = 0; j < numLayers; j++)
                {
                    for (ulong i = 0; i < numVertices; i++)
                    {
                        // The tangent is taken at the bottom vertices, which lie on the ring of
                        // radius r1, because the top ones sit on the axis in this case.
                        Real3 normal = Function.ProductCross(
                            vertexList[(int)(plane2offset + i)] - vertexList[(int)(plane1offset + i)],
                            Function.ProductCross(vertexList[(int)(plane1offset + i)], Real3.PositiveX3)
                        ).Normalized;

                        normalList.Add(normal);
                    }
                }
            }

            // Create closed edges faces.
            if (!closed)
            {
                // Create closed edges and faces.
                if (radius.X1 > 0d && radius.X2 > 0d)
                {
                    // -X edges face. //

                    // Point to create face fan.
                    Real3 vertex1 = vertexList[(int)plane1offset];
                    // The start wall at column 0 is a flat quad made of the bottom and top rim
                    // vertices and the two axis points. Its corners are appended as fresh copies
                    // so the wall gets its own flat normal instead of sharing the curved side
                    // normals.
                    Real3 vertex2 = vertexList[(int)plane2offset];
                    Real3 vertex3 = new Real3(0, 0, height / 2d);
                    Real3 vertex4 = new Real3(0, 0, -height / 2d);

                    Real3 normal = Function.ProductCross(vertex2 - vertex1, vertex4 - vertex1).Normalized;

                    // Create closed face edge vertices.
                    ulong vertexBufferIndex = (ulong)vertexList.Count;

                    // vertexBufferIndex was read before these appends, so the offsets +0 to +3
                    // address the four copies in the order they are added.
                    vertexList.Add(vertex1);
                    normalList.Add(normal);

                    vertexList.Add(vertex2);
                    normalList.Add(normal);

                    vertexList.Add(vertex3);
                    normalList.Add(normal);

                    vertexList.Add(vertex4);
                    normalList.Add(normal);

                    // Create closed face edge faces.
                    faceList.Add(new Natural3(vertexBufferIndex + 0, vertexBufferIndex + 1, vertexBufferIndex + 2));
                    // The quad is split along the diagonal from the bottom rim copy (+0) to the
                    // top axis point (+2).
                    faceList.Add(new Natural3(vertexBufferIndex + 0, vertexBufferIndex + 2, vertexBufferIndex + 3));

                    // Create detail edge wireframe.
                    if (wireframeDetail != MeshWireframeDetail.None)
                    {
                        edgeList.Add(new Natural2(vertexBufferIndex + 0, vertexBufferIndex + 1));
                        edgeList.Add(new Natural2(vertexBufferIndex + 1, vertexBufferIndex + 2));
                        edgeList.Add(new Natural2(vertexBufferIndex + 2, vertexBufferIndex + 3));
                        edgeList.Add(new Natural2(vertexBufferIndex + 3, vertexBufferIndex + 0));
                    }

                    // +X edges face. //

                    // Point to create face fan.
                    vertex1 = vertexList[(int)plane1truictator];
                    vertex2 = vertexList[(int)plane2truictator];
                    vertex3 = new Real3(0, 0, height / 2d);
                    vertex4 = new Real3(0, 0, -height / 2d);

                    // The cross product operands and the triangle winding are swapped relative to
                    // the start wall, so this wall at the last column faces the opposite way.
                    normal = Function.ProductCross(vertex4 - vertex1, vertex2 - vertex1).Normalized;

                    // Create closed face edge vertices.
                    vertexBufferIndex = (ulong)vertexList.Count;

                    vertexList.Add(vertex1);
                    normalList.Add(normal);

                    vertexList.Add(vertex2);
                    normalList.Add(normal);

                    vertexList.Add(vertex3);
                    normalList.Add(normal);

                    vertexList.Add(vertex4);
                    normalList.Add(normal);

                    // Create closed face edge faces.
                    faceList.Add(new Natural3(vertexBufferIndex + 0, vertexBufferIndex + 2, vertexBufferIndex + 1));
                    faceList.Add(new Natural3(vertexBufferIndex + 0, vertexBufferIndex + 3, vertexBufferIndex + 2));

                    // Create detail edge wireframe.
                    if (wireframeDetail != MeshWireframeDetail.None)
                    {
                        // Only three edges are added here. The axis segment from +2 to +3 is left
                        // out, because the start wall's outline already drew a line between the
                        // same two positions.
                        edgeList.Add(new Natural2(vertexBufferIndex + 0, vertexBufferIndex + 1));
                        edgeList.Add(new Natural2(vertexBufferIndex + 1, vertexBufferIndex + 2));
                        edgeList.Add(new Natural2(vertexBufferIndex + 3, vertexBufferIndex + 0));
                    }
                }
                // One of the closed planes has a closed radial.
                else if (radius.X2 > 0d)
                {
                    // -X closed edge face. //

                    // Point to create face fan.
                    Real3 vertex1 = vertexList[(int)plane1offset];
                    // The bottom rim vertices lie on the axis in this case, so each wall is a
                    // single triangle made of the bottom axis vertex, the top rim vertex and the
                    // top axis point.
                    Real3 vertex2 = vertexList[(int)plane2offset];
                    Real3 vertex3 = new Real3(0, 0, height / 2d);
                    Real3 vertex4 = new Real3(0, 0, -height / 2d);

                    Real3 normal = Function.ProductCross(vertex1 - vertex2, vertex1 - vertex3).Normalized;

                    // Create closed face edge vertices.
                    ulong vertexBufferIndex = (ulong)vertexList.Count;

                    vertexList.Add(vertex1);
                    normalList.Add(normal);

                    vertexList.Add(vertex2);
                    normalList.Add(normal);

                    vertexList.Add(vertex3);
                    normalList.Add(normal);

                    // Create closed face edge faces.
                    faceList.Add(new Natural3(vertexBufferIndex + 0, vertexBufferIndex + 1, vertexBufferIndex + 2));

                    // Create detail edge wireframe.
                    if (wireframeDetail != MeshWireframeDetail.None)
                    {
                        edgeList.Add(new Natural2(vertexBufferIndex + 0, vertexBufferIndex + 1));
                        edgeList.Add(new Natural2(vertexBufferIndex + 1, vertexBufferIndex + 2));
                        edgeList.Add(new Natural2(vertexBufferIndex + 2, vertexBufferIndex + 3));
                    }

                    // +X closed edge face. //

                    // Point to create face fan.
                    vertex1 = vertexList[(int)plane1truictator];
                    vertex2 = vertexList[(int)plane2truictator];
                    vertex3 = new Real3(0, 0, height / 2d);

                    normal = Function.ProductCross(vertex1 - vertex3, vertex1 - vertex2).Normalized;

                    // Create closed face edge vertices.
                    vertexBufferIndex = (ulong)vertexList.Count;

                    vertexList.Add(vertex1);
                    normalList.Add(normal);

                    vertexList.Add(vertex2);
                    normalList.Add(normal);

                    vertexList.Add(vertex3);
                    normalList.Add(normal);

                    // Create closed face edge faces.
                    faceList.Add(new Natural3(vertexBufferIndex + 0, vertexBufferIndex + 2, vertexBufferIndex + 1));

                    // Create detail edge wireframe.
                    if (wireframeDetail != MeshWireframeDetail.None)
                    {
                        edgeList.Add(new Natural2(vertexBufferIndex + 0, vertexBufferIndex + 1));
                        edgeList.Add(new Natural2(vertexBufferIndex + 1, vertexBufferIndex + 2));
                    }
                }
                // None of the closed planes have closed radials.
                else
                {
                    // -X closed edge face. //

                    // Point to create face fan.
                    Real3 vertex1 = vertexList[(int)plane1offset];
                    // The top ring lies on the axis in this case, so each wall is a triangle made
                    // of the bottom rim vertex, the top apex and the bottom axis point.
                    Real3 vertex2 = vertexList[(int)plane2offset];
                    Real3 vertex3 = new Real3(0, 0, height / 2d);
                    Real3 vertex4 = new Real3(0, 0, -height / 2d);

                    Real3 normal = Function.ProductCross(vertex4 - vertex1, vertex4 - vertex2).Normalized;

                    // Create closed face edge vertices.
                    ulong vertexBufferIndex = (ulong)vertexList.Count;

                    vertexList.Add(vertex1);
                    normalList.Add(normal);

                    vertexList.Add(vertex2);
                    normalList.Add(normal);

                    vertexList.Add(vertex4);
                    normalList.Add(normal);

                    // Create closed face edge faces.
                    faceList.Add(new Natural3(vertexBufferIndex + 0, vertexBufferIndex + 1, vertexBufferIndex + 2));

                    // Create detail edge wireframe.
                    if (wireframeDetail != MeshWireframeDetail.None)
                    {
                        edgeList.Add(new Natural2(vertexBufferIndex + 0, vertexBufferIndex + 1));
                        edgeList.Add(new Natural2(vertexBufferIndex + 1, vertexBufferIndex + 2));
                        edgeList.Add(new Natural2(vertexBufferIndex + 2, vertexBufferIndex + 3));
                    }

                    // +X closed edge face. //

                    // Point to create face fan.
                    vertex1 = vertexList[(int)plane1truictator];
                    vertex2 = vertexList[(int)plane2truictator];
                    vertex3 = new Real3(0, 0, -height / 2d);

                    normal = Function.ProductCross(vertex4 - vertex2, vertex4 - vertex1).Normalized;

                    // Create closed face edge vertices.
                    vertexBufferIndex = (ulong)vertexList.Count;

                    vertexList.Add(vertex1);
                    normalList.Add(normal);

                    vertexList.Add(vertex2);
                    normalList.Add(normal);

                    vertexList.Add(vertex3);
                    normalList.Add(normal);

                    // Create closed face edge faces.
                    faceList.Add(new Natural3(vertexBufferIndex + 0, vertexBufferIndex + 2, vertexBufferIndex + 1));

                    // Create detail edge wireframe.
                    if (wireframeDetail != MeshWireframeDetail.None)
                    {
                        edgeList.Add(new Natural2(vertexBufferIndex + 0, vertexBufferIndex + 1));
                        edgeList.Add(new Natural2(vertexBufferIndex + 1, vertexBufferIndex + 2));
                    }
                }

                // Create cone surfaces.

                // Number radials per layer.
                ulong radial = (ulong)segmentPlanePositionList.Count;

                // radial equals numVertices, since both come from the count of ring angles. Column
                // pairs in an open arc do not wrap. With 17 columns, layer 0 and column 0 give the
                // triangles (18, 0, 1) and (17, 0, 18).
                for (ulong i = 0; i < numLayers - 1; i++)
                {
                    for (ulong j = 0; j < numVertices - 1; j++)
                    {
                        // Create faces.
                        Natural3 face1 = new Natural3((i + 1) * radial + (j + 1), (i * radial + j), i * radial + j + 1);
                        Natural3 face2 = new Natural3((i + 1) * radial + j, i * radial + j, (i + 1) * radial + j + 1);

                        faceList.Add(new Natural3(face1.N1, face1.N2, face1.N3));
                        faceList.Add(new Natural3(face2.N1, face2.N2, face2.N3));
                    }
                }

                // Create detail edge wireframe.
                if (wireframeDetail != MeshWireframeDetail.None)
                {
                    if (!closed)
                    {
                        // -X edges radial.
                        if (radius.X1 > 0d)
                        {
                            // The rim outlines follow the arc without wrapping: numVertices − 1
                            // segments along each ring that has a radius.
                            for (ulong i = 0; i < numVertices - 1; i++)
                            {
                                edgeList.Add(new Natural2(plane1offset + i, plane1offset + (i + 1)));
                            }
                        }

                        // +X edges radial.
                        if (radius.X2 > 0d)
                        {
                            for (ulong i = 0; i < numVertices - 1; i++)
                            {
                                edgeList.Add(new Natural2(plane2offset + i, plane2offset + (i + 1)));
                            }
                        }
                    }
                    else
                    {
                        // -X edges radial.
                        if (radius.X1 > 0d)
                        {
                            for (ulong i = 0; i < numVertices; i++)
                            {
                                edgeList.Add(new Natural2(plane1offset + i, plane1offset + ((i + 1) % numVertices)));
                            }
                        }

                        // +X edges radial.
                        if (radius.X2 > 0d)
                        {
                            for (ulong i = 0; i < numVertices; i++)
                            {
                                edgeList.Add(new Natural2(plane2offset + i, plane2offset + ((i + 1) % numVertices)));
                            }
                        }
                    }

                    for (ulong i = 0; i < (ulong)segmentListRadialIndex.Count; i++)
                    {
                        // Adds one line per notch, joining the same column on the bottom ring and
                        // on the top ring.
                        edgeList.Add(new Natural2(plane1offset + segmentListRadialIndex[(int)i], plane2offset + segmentListRadialIndex[(int)i]));
                    }
                }
            }
            // Create closed edges faces.
            else
            {
                // Create cone surfaces.
                ulong radial = (ulong)segmentPlanePositionList.Count;
                for (ulong i = 0; i < numLayers - 1; i++)
                {
                    for (ulong j = 0; j < numVertices; j++)
                    {
                        // Create faces.
                        Natural3 face1 = new Natural3((i + 1) * radial + (j + 1) % numVertices, (i * radial + j), i * radial + (j + 1) % numVertices);
                        Natural3 face2 = new Natural3((i + 1) * radial + j, (i * radial + j), (i + 1) * radial + (j + 1) % numVertices);

                        faceList.Add(new Natural3(face1.N1, face1.N2, face1.N3));
                        faceList.Add(new Natural3(face2.N1, face2.N2, face2.N3));
                    }
                }

                // Create detail edge wireframe.
                if (wireframeDetail != MeshWireframeDetail.None)
                {
                    // -X edges radial.
                    if (radius.X1 > 0d)
                    {
                        for (ulong i = 0; i < numVertices; i++)
                        {
                            // The rim loop wraps around to close the circle, giving numVertices
                            // segments per ring.
                            edgeList.Add(new Natural2(plane1offset + i, plane1offset + (i + 1) % numVertices));
                        }
                    }

                    // +X edges radial.
                    if (radius.X2 > 0d)
                    {
                        for (ulong i = 0; i < numVertices; i++)
                        {
                            edgeList.Add(new Natural2(plane2offset + i, plane2offset + (i + 1) % numVertices));
                        }
                    }

                    for (ulong i = 0; i < 4; i++)
                    {
                        // Adds four generator lines at the quarter columns. For 64 segments these
                        // are 0, 16, 32 and 48, the same columns as the notch list, recomputed
                        // here.
                        ulong j = (i * numSegments) / 4;

                        edgeList.Add(new Natural2(plane1offset + j, plane2offset + j));
                    }
                }
            }

            // Create X+ edge if radial filled.
            if (radius.X1 > 0d)
            {
                // Create open closed edge.
                if (!closed)
                {
                    // Create edge open plane.
                    ulong truictator = (ulong)vertexList.Count;
                    // The bottom cap repeats the first ring (indices 0 to numVertices − 1) as new
                    // vertices with a downward normal, so the flat cap does not share the slanted
                    // side normals.
                    for (ulong i = 0; i < numVertices; i++)
                    {
                        vertexList.Add(vertexList[(int)i]);
                        normalList.Add(Real3.NegativeX3);
                    }

                    // Create closed top middle vertex.
                    vertexList.Add(new Real3(0, 0, -height / 2d));
                    normalList.Add(Real3.NegativeX3);

                    // Create closed edge.
                    for (ulong i = 0; i < numVertices - 1; i++)
                    {
                        // Fan triangles are (rim i, centre, rim i + 1), where Count − 1 is the
                        // centre appended just above. An open arc gives a pie slice of numVertices
                        // − 1 wedges.
                        faceList.Add(new Natural3(truictator + i, (ulong)vertexList.Count - 1, truictator + i + 1));
                    }
                }
                // Create closed closed edge.
                else
                {
                    // Create edge open plane.
                    ulong truictator = (ulong)vertexList.Count;
                    for (ulong i = 0; i < numVertices; i++)
                    {
                        vertexList.Add(vertexList[(int)i]);
                        normalList.Add(Real3.NegativeX3);
                    }

                    // Create closed top middle vertex.
                    vertexList.Add(new Real3(0, 0, -height / 2d));
                    normalList.Add(Real3.NegativeX3);

                    // Create closed edge.
                    for (ulong i = 0; i < numVertices; i++)
                    {
                        // A closed ring gives numVertices wedges, with the last wedge joining
                        // column numVertices − 1 back to column 0.
                        faceList.Add(new Natural3(truictator + i, (ulong)vertexList.Count - 1, truictator + (i + 1) % numVertices));
                    }
                }
            }

            // Create X- edge if radial filled.
            if (radius.X2 > 0d)
            {
                // Create open closed edge.
                if (!closed)
                {
                    // Create edge open plane.
                    ulong truictator = (ulong)vertexList.Count;
                    for (ulong i = 0; i < numVertices; i++)
                    {
                        // The top cap copies the last ring, starting at plane2offset, with an
                        // upward normal and a centre at +height/2.
                        vertexList.Add(vertexList[(int)(plane2offset + i)]);
                        normalList.Add(Real3.PositiveX3);
                    }

                    // Create closed bottom middle vertex.
                    vertexList.Add(new Real3(0, 0, height / 2d));
                    normalList.Add(Real3.PositiveX3);

                    // Create closed edge.
                    for (ulong i = 0; i < numVertices - 1; i++)
                    {
                        // The centre comes first here, reversing the bottom cap's order so the top
                        // fan faces the opposite way.
                        faceList.Add(new Natural3((ulong)vertexList.Count - 1, truictator + i, truictator + i + 1));
                    }
                }
                // Create closed closed edge.
                else
                {
                    // Create edge open plane.
                    ulong truictator = (ulong)vertexList.Count;
                    for (ulong i = 0; i < numVertices; i++)
                    {
                        vertexList.Add(vertexList[(int)(plane2offset + i)]);
                        normalList.Add(Real3.PositiveX3);
                    }

                    // Create closed bottom middle vertex.
                    vertexList.Add(new Real3(0, 0, height / 2d));
                    normalList.Add(Real3.PositiveX3);

                    // Create closed edge.
                    for (ulong i = 0; i < numVertices; i++)
                    {
                        faceList.Add(new Natural3((ulong)vertexList.Count - 1, truictator + i, truictator + (i + 1) % numVertices));
                    }
                }
            }

            // Check we have any faces to create before writing data.
            if (faceList.Count > 0 && edgeList.Count > 0)
            {
                // Push memory to buffers.
                mesh.SetData((ulong)vertexList.Count, (ulong)edgeList.Count, (ulong)faceList.Count,
                    vertexList.ToArray(), normalList.ToArray(), edgeList.ToArray(), faceList.ToArray()
                );
            }
            else if (faceList.Count > 0)
            {
                // Push memory to buffers.
                mesh.SetSurfaceData((ulong)vertexList.Count, (ulong)faceList.Count,
                    vertexList.ToArray(), normalList.ToArray(), faceList.ToArray()
                );
            }
            // Set to empty condition.
            else
            {
                // Faces with edges go through SetData. Faces alone, as happens with
                // MeshWireframeDetail.None, which adds no edges, go through SetSurfaceData.
                // Anything without faces clears the mesh, even if edges were built.
                mesh.Clear();
            }
        }
        #endregion
    }
}
