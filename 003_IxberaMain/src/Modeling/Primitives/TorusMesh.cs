/*
 * Fills a render mesh with a torus or a swept part of one. A circular tube profile of a given
 * thickness lies in the plane of the X1 and X3 axes, is offset by the radius along X1, and is
 * rotated about X3 into rings. A closed torus uses evenly spaced rings that wrap back to the
 * first. An open one uses rings at the two end angles and at the grid angles between them, plus
 * flat end caps. Optional profile edges trace four lengthwise lines and chosen ring circles. The
 * result is written with or without edges.
 */
using System;
using System.Collections.Generic;
using Ixbera.Base.Math;
using Ixbera.Main.Data;

namespace Ixbera.Main.Modeling.Primitives
{
    public static class TorusMesh
    {
        /// <summary>
        /// The angle components are in degrees; in the closed branch they only take part in the
        /// degenerate check below.
        /// </summary>
        public static void Create(IRenderMesh mesh, double radius, double thickness, Real2 angle, bool closed, bool inverted, MeshTesselationDetail tesselationDetail, MeshWireframeDetail wireframeDetail)
        {
            double angle1 = angle.X1 * Constant.DegToRad;
            double angle2 = angle.X2 * Constant.DegToRad;

            // Swapping the angles selects the complementary arc: (10, 80) becomes 80 to 10, which
            // the wrap below turns into -280 to 10, a 290 degree sweep.
            if (inverted == true)
            {
                double angle0 = angle1;
                angle1 = angle2;
                angle2 = angle0;
            }

            // Makes angle2 the larger one: an input of (300, 60) gives angle1 = -60 degrees and a
            // sweep of 120 degrees.
            if (angle2 < angle1)
            {
                angle1 = angle1 - Constant.TwoPi;
            }

            double rectAngle = angle2 - angle1;

            // Negative or near-zero sizes, a thickness larger than the radius, or a near-zero
            // sweep leave an empty mesh; the sweep check applies even when closed is true.
            if (radius < thickness || radius < 0.0 || Function.IsApproxZero(radius, 1E-6) || thickness < 0.0 || Function.IsApproxZero(thickness, 1E-6) || Function.IsApproxZero(rectAngle, 1E-6))
            {
                mesh.Clear();
                return;
            }

            // Values not matched by the switch keep the default of 64 profile vertices.
            uint circleVertexCount = 64;
            
            switch (tesselationDetail)
            {
                case MeshTesselationDetail.Lowest: circleVertexCount = 12; break;
                case MeshTesselationDetail.Low: circleVertexCount = 24; break;
                case MeshTesselationDetail.Medium: circleVertexCount = 36; break;
                case MeshTesselationDetail.High: circleVertexCount = 48; break;
                case MeshTesselationDetail.Highest: circleVertexCount = 64; break;
            }

            // A full turn uses twice as many rings as there are profile vertices: Lowest gives 12
            // vertices per ring and 24 rings.
            uint circleEdgeCount = circleVertexCount * 2;

            List<Real3> vertexPositionList = new List<Real3>();
            List<Real3> vertexNormalList = new List<Real3>();
            List<Natural3> triangleVertexList = new List<Natural3>();
            List<Natural2> profileEdgeList = new List<Natural2>();

            List<Real3> thicknessVectorList = new List<Real3>((int)circleVertexCount);
            List<Real3> normalVectorList = new List<Real3>((int)circleVertexCount);

            // Each profile vertex j has a unit normal that is X1 rotated about X2 by 2πj/n; that
            // normal scaled by the thickness is the offset from the tube centre. Every ring reuses
            // these vectors.
            for (uint i = 0; i < circleVertexCount; ++i)
            {
                Real3 normalVector = Quaternion.FromAxisAngle(Real3.PositiveX2, Constant.TwoPi * i / circleVertexCount) * Real3.PositiveX1;
                Real3 vector = normalVector * thickness;
                thicknessVectorList.Add(vector);
                normalVectorList.Add(normalVector);
            }

            if (closed == true)
            {
                // These counts only size the lists in advance; the loops below produce exactly
                // these numbers of entries.
                uint vertexCount = circleVertexCount * circleEdgeCount;
                uint indexCount = 2 * circleVertexCount * circleEdgeCount;
                uint edgeCount = wireframeDetail == MeshWireframeDetail.None ? 0 : (4 * (circleEdgeCount + circleVertexCount));

                vertexPositionList.Capacity = (int)vertexCount;
                vertexNormalList.Capacity = (int)vertexCount;
                triangleVertexList.Capacity = (int)indexCount;
                profileEdgeList.Capacity = (int)edgeCount;

                // Create the mesh's vertices
                for (uint i = 0; i < circleEdgeCount; ++i)
                {
                    // Ring i is rotated about X3 by 2πi/circleEdgeCount, and vertex j of ring i
                    // gets the index i*circleVertexCount + j.
                    Quaternion rotation = Quaternion.FromAxisAngle(Real3.PositiveX3, Constant.TwoPi * i / circleEdgeCount);

                    for (uint j = 0; j < circleVertexCount; ++j)
                    {
                        Real3 position = rotation * (thicknessVectorList[(int)j] + new Real3(radius, 0.0, 0.0));
                        Real3 normal = rotation * normalVectorList[(int)j];

                        vertexPositionList.Add(position);
                        vertexNormalList.Add(normal);
                    }
                }

                // Create the mesh's triangle indices
                for (uint i = 0; i < circleEdgeCount; ++i)
                {
                    for (uint j = 0; j < circleVertexCount; ++j)
                    {
                        // The modulo wraps both directions: with 12 profile vertices and 24 rings,
                        // the quad at i = 23 and j = 11 uses the indices 287, 276, 0 and 11, which
                        // joins the last ring to the first.
                        uint index0 = i * circleVertexCount + j;
                        uint index1 = i * circleVertexCount + ((j + 1) % circleVertexCount);
                        uint index2 = ((i + 1) % circleEdgeCount) * circleVertexCount + ((j + 1) % circleVertexCount);
                        uint index3 = ((i + 1) % circleEdgeCount) * circleVertexCount + j;

                        // Each quad is split along its index0 to index2 diagonal into two
                        // triangles with the same winding.
                        triangleVertexList.Add(new Natural3(index0, index1, index2));
                        triangleVertexList.Add(new Natural3(index0, index2, index3));
                    }
                }

                // Create the mesh's profile edges
                if (wireframeDetail != MeshWireframeDetail.None)
                {
                    // Four lengthwise lines run at the profile positions j*n/4; for n = 12 these
                    // are the vertices 0, 3, 6 and 9 of each ring, joined to the next ring with
                    // wraparound.
                    for (uint i = 0; i < circleEdgeCount; ++i)
                    {
                        for (uint j = 0; j < 4; ++j)
                        {
                            profileEdgeList.Add(new Natural2((uint)(i * circleVertexCount + j * circleVertexCount / 4), (uint)(((i + 1) % circleEdgeCount) * circleVertexCount + j * circleVertexCount / 4)));
                        }
                    }

                    // Four ring circles are traced, at rings k*circleEdgeCount/4 (0, 6, 12 and 18
                    // for 24 rings).
                    for (uint k = 0; k < 4; ++k)
                    {
                        for (uint i = 0; i < circleVertexCount; ++i)
                        {
                            profileEdgeList.Add(new Natural2((uint)(k * circleEdgeCount / 4 * circleVertexCount + i), (uint)(k * circleEdgeCount / 4 * circleVertexCount + ((i + 1) % circleVertexCount))));
                        }
                    }
                }
            }
            else
            {
                // Rings in the open case sit on the same angular grid as in the closed case, plus
                // the two exact end angles.
                double edgeAngle = Constant.TwoPi / circleEdgeCount;
                long beginEdge = (long)Function.Ceiling(angle1 / edgeAngle);
                long endEdge = (long)Function.Floor(angle2 / edgeAngle);

                // A grid angle that matches an end within the tolerance is dropped: for 0 to 90
                // degrees at Lowest (15 degree steps), beginEdge goes from 0 to 1 and endEdge from
                // 6 to 5, which gives the rings 0, 15, 30, 45, 60, 75 and 90.
                if (Function.IsApproxEqual(beginEdge * edgeAngle, angle1, 1E-6) == true) beginEdge = beginEdge + 1;
                if (Function.IsApproxEqual(endEdge * edgeAngle, angle2, 1E-6) == true) endEdge = endEdge - 1;

                List<double> angleList = new List<double>((int)(endEdge - beginEdge + 2));
                List<uint> edgeVertexCircleList = new List<uint>(4);

                angleList.Add(angle1);

                for (long i = beginEdge; i <= endEdge; ++i)
                {
                    double edgeAngleValue = i * edgeAngle;
                    angleList.Add(edgeAngleValue);
                    // Grid rings at multiples of a quarter turn are stored by their ring index for
                    // the wireframe, but only when they lie more than the fixed margin inside both
                    // ends. The C# remainder of a negative multiple is also zero, so such rings at
                    // negative angles count too.
                    if (i % (long)(circleEdgeCount / 4) == 0 && angle1 + 0.7853981633974483 < edgeAngleValue && angle2 - 0.7853981633974483 > edgeAngleValue) edgeVertexCircleList.Add((uint)angleList.Count - 1);
                }

                angleList.Add(angle2);

                // There are always at least two rings, one for each end angle.
                uint circleCount = (uint)angleList.Count;

                // Beyond the ring vertices, each cap adds one centre vertex plus a copy of its
                // ring; the tube and the two caps together give 2*n*circleCount triangles.
                uint vertexCount = circleVertexCount * circleCount + 2 * (circleVertexCount + 1);
                uint indexCount = 2 * circleVertexCount * circleCount;
                uint edgeCount = wireframeDetail == MeshWireframeDetail.None ? 0 : (2 * circleVertexCount + 4 * (circleCount - 1) + (uint)edgeVertexCircleList.Count * circleVertexCount);

                vertexPositionList.Capacity = (int)vertexCount;
                vertexNormalList.Capacity = (int)vertexCount;
                triangleVertexList.Capacity = (int)indexCount;
                profileEdgeList.Capacity = (int)edgeCount;

                // Create the mesh's vertices
                for (uint i = 0; i < circleCount; ++i)
                {
                    Quaternion rotation = Quaternion.FromAxisAngle(Real3.PositiveX3, angleList[(int)i]);

                    for (uint j = 0; j < circleVertexCount; ++j)
                    {
                        Real3 position = rotation * (thicknessVectorList[(int)j] + new Real3(radius, 0.0, 0.0));
                        Real3 normal = rotation * normalVectorList[(int)j];

                        vertexPositionList.Add(position);
                        vertexNormalList.Add(normal);
                    }
                }
                
                // Create the mesh's triangle indices
                for (uint i = 0; i < circleCount - 1; ++i)
                {
                    for (uint j = 0; j < circleVertexCount; ++j)
                    {
                        // There is no wraparound in i, so the first and last rings stay unjoined
                        // and are closed by the caps.
                        uint index0 = i * circleVertexCount + j;
                        uint index1 = i * circleVertexCount + ((j + 1) % circleVertexCount);
                        uint index2 = (i + 1) * circleVertexCount + ((j + 1) % circleVertexCount);
                        uint index3 = (i + 1) * circleVertexCount + j;

                        triangleVertexList.Add(new Natural3(index0, index1, index2));
                        triangleVertexList.Add(new Natural3(index0, index2, index3));
                    }
                }

                // The start cap's centre is the tube centre at the first angle, lying on the sweep
                // circle of the given radius.
                Real3 startVertex = Quaternion.FromAxisAngle(Real3.PositiveX3, angleList[0]) * new Real3(radius, 0.0, 0.0);
                // The flat cap normal comes from the cross product of the first two ring vertices
                // taken relative to the centre.
                Real3 startNormal = Function.ProductCross(vertexPositionList[1] - startVertex, vertexPositionList[0] - startVertex).Normalized;

                vertexPositionList.Add(startVertex);
                vertexNormalList.Add(startNormal);

                uint startCenterIndex = (uint)vertexPositionList.Count - 1;

                // The ring vertices are copied so they can carry the flat cap normal instead of
                // the smooth tube normals that the originals keep.
                for (uint i = 0; i < circleVertexCount; ++i)
                {
                    vertexPositionList.Add(vertexPositionList[(int)i]);
                    vertexNormalList.Add(startNormal);
                }
                
                for (uint i = 0; i < circleVertexCount; ++i)
                {
                    uint index0 = startCenterIndex;
                    uint index1 = startCenterIndex + 1 + i;
                    uint index2 = startCenterIndex + 1 + (i + 1) % circleVertexCount;

                    // The first two indices are swapped compared with the end cap, matching the
                    // swapped operands of the cross product used for the start normal.
                    triangleVertexList.Add(new Natural3(index1, index0, index2));
                }
                
                Real3 endVertex = Quaternion.FromAxisAngle(Real3.PositiveX3, angleList[angleList.Count - 1]) * new Real3(radius, 0.0, 0.0);
                uint endCircleVertexIndex = (circleCount - 1) * circleVertexCount;
                // The end normal uses the first two vertices of the last ring, in the opposite
                // order from the start cap.
                Real3 endNormal = Function.ProductCross(vertexPositionList[(int)endCircleVertexIndex] - endVertex, vertexPositionList[(int)endCircleVertexIndex + 1] - endVertex).Normalized;

                vertexPositionList.Add(endVertex);
                vertexNormalList.Add(endNormal);

                uint endCenterIndex = (uint)vertexPositionList.Count - 1;

                for (uint i = 0; i < circleVertexCount; ++i)
                {
                    vertexPositionList.Add(vertexPositionList[(int)endCircleVertexIndex + (int)i]);
                    vertexNormalList.Add(endNormal);
                }

                for (uint i = 0; i < circleVertexCount; ++i)
                {
                    uint index0 = endCenterIndex;
                    uint index1 = endCenterIndex + 1 + i;
                    uint index2 = endCenterIndex + 1 + (i + 1) % circleVertexCount;

                    triangleVertexList.Add(new Natural3(index0, index1, index2));
                }

                // Cap outlines use the copied cap vertices, while the lengthwise lines and the
                // ring circles use the tube vertices.
                if (wireframeDetail != MeshWireframeDetail.None)
                {
                    // Create the mesh's profile edges
                    for (uint i = 0; i < circleVertexCount; ++i)
                    {
                        uint index1 = startCenterIndex + 1 + i;
                        uint index2 = startCenterIndex + 1 + (i + 1) % circleVertexCount;

                        profileEdgeList.Add(new Natural2(index1, index2));
                    }

                    for (uint i = 0; i < circleVertexCount; ++i)
                    {
                        uint index1 = endCenterIndex + 1 + i;
                        uint index2 = endCenterIndex + 1 + (i + 1) % circleVertexCount;

                        profileEdgeList.Add(new Natural2(index1, index2));
                    }

                    for (uint i = 0; i < circleCount - 1; ++i)
                    {
                        for (uint j = 0; j < 4; ++j)
                        {
                            profileEdgeList.Add(new Natural2(i * circleVertexCount + j * circleVertexCount / 4, (i + 1) * circleVertexCount + j * circleVertexCount / 4));
                        }
                    }

                    for (int k = 0; k < edgeVertexCircleList.Count; ++k)
                    {
                        uint i = edgeVertexCircleList[k];

                        for (uint j = 0; j < circleVertexCount; ++j)
                        {
                            profileEdgeList.Add(new Natural2(i * circleVertexCount + j, i * circleVertexCount + ((j + 1) % circleVertexCount)));
                        }
                    }
                }
            }
            
            // With no wireframe the edge list is empty, so only surface data is written.
            if (triangleVertexList.Count > 0 && profileEdgeList.Count > 0)
            {
                mesh.SetData((uint)vertexPositionList.Count, (uint)profileEdgeList.Count, (uint)triangleVertexList.Count, vertexPositionList.ToArray(), vertexNormalList.ToArray(), profileEdgeList.ToArray(), triangleVertexList.ToArray());
            }
            else if (triangleVertexList.Count > 0)
            {
                mesh.SetSurfaceData((uint)vertexPositionList.Count, (uint)triangleVertexList.Count, vertexPositionList.ToArray(), vertexNormalList.ToArray(), triangleVertexList.ToArray());
            }
        }                
    }
}
