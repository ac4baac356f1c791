/*
 * Keeps a cylindrical clipping volume, optionally cut down to an angular sector, and rebuilds the
 * meshes of its child surfaces from six properties: Bottom, Top, Radius, the two angles and
 * Closed. The constructor creates the properties, parents two caps, one side wall and two fronts
 * to this entity, then subscribes the change handlers and builds the first mesh. UpdateMesh
 * samples the arc in the X1–X2 plane and builds bottom and top cap fans and a side wall made of
 * rings. For an open sector it also builds two flat fronts, and it hands each child the data that
 * matches its Direction or Type. The child surfaces reshape the volume while dragged by writing
 * back to these same properties.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using System.Collections.Generic;

namespace Ixbera.Main.Engine
{
    public sealed class ClippingCylinder : WorkspaceEntity
    {

        /// <summary>
        /// These wrappers read and write the backing property objects, so an assignment goes
        /// through the same property the constructor attached its Coercion and ValueChanged handler
        /// to.
        /// </summary>
        public double Bottom
        {
            get => BottomProperty.Value;
            set => BottomProperty.Value = value;
        }

        public double Top
        {
            get => TopProperty.Value;
            set => TopProperty.Value = value;
        }

        /// <summary>
        /// The Coercion given in the constructor maps a negative radius to 1e-06.
        /// </summary>
        public double Radius
        {
            get => RadiusProperty.Value;
            set => RadiusProperty.Value = value;
        }

        /// <summary>
        /// Sector start in degrees; UpdateMesh converts it to radians and swaps start and end if
        /// they are reversed.
        /// </summary>
        public double AngleStart
        {
            get => AngleStartProperty.Value;
            set => AngleStartProperty.Value = value;
        }

        public double AngleEnd
        {
            get => AngleEndProperty.Value;
            set => AngleEndProperty.Value = value;
        }

        /// <summary>
        /// When true, the side wall wraps the full circle and both fronts are emptied.
        /// </summary>
        public bool Closed
        {
            get => ClosedProperty.Boolean;
            set => ClosedProperty.Boolean = value;
        }

        public PropertyReal BottomProperty { get; }

        public PropertyReal TopProperty { get; }

        public PropertyReal RadiusProperty { get; }

        public PropertyReal AngleStartProperty { get; }

        public PropertyReal AngleEndProperty { get; }

        public PropertyLogical ClosedProperty { get; }

        /// <summary>
        /// Fits the cylinder to the box after enlarging it by 5% of its Diagonal on every axis.
        /// Bottom and Top take the enlarged X3 range, while Radius takes the full enlarged X1 width
        /// rather than half of it. Example: min (0,0,0), max (4,0,3) and a Diagonal of 5 give
        /// margin 0.25, Bottom −0.25, Top 3.25 and Radius 4.5.
        /// </summary>
        public void ResetVolume(AlignedBox bounds)
        {
            var margin = bounds.Diagonal * 0.05;
            var min = bounds.Min - Real3.One * margin;
            var max = bounds.Max + Real3.One * margin;
            Bottom = min.X3;
            Top = max.X3;
            Radius = (max - min).X1;
            // Each angle's Coercion checks the new value against the other angle's current value,
            // so the order of these two assignments affects which values are accepted.
            AngleStart = 0;
            AngleEnd = 180;
        }

        /// <summary>
        /// Rebuilds every child mesh from the current properties; the constructor calls it, and so
        /// does every change handler. Each cap vertex list ends with a centre vertex whose index
        /// equals the number of arc points.
        /// </summary>
        private void UpdateMesh()
        {
            // CU Calculate Angles
            var angleStart = AngleStart * Constant.DegToRad;
            var angleEnd = AngleEnd * Constant.DegToRad;
            // The swap keeps angleStart <= angleEnd, which the arc sampling below relies on to
            // step upward from start to end.
            if (angleEnd < angleStart)
            {
                var a = angleStart;
                angleStart = angleEnd;
                angleEnd = a;
            }
            var closed = Closed;
            if (angleEnd - angleStart >= 360)
            {
                closed = true;
            }

            // CU Calculate geometry
            var length = Top - Bottom;
            // Degenerate shapes clear the mesh of every renderable child and return, so no old
            // geometry stays visible. These are a height or radius that is not above zero within
            // tolerance, or an open sector whose degree angles are equal.
            if (length < 0 || Function.IsApproxZero(length) || Radius < 0 || Function.IsApproxZero(Radius) || (!closed && Function.IsApproxEqual(AngleStart, AngleEnd)))
            {
                foreach (var node in Children)
                {
                    if (node is RenderableEntity entity)
                    {
                        entity.Mesh?.Clear();
                    }
                }
                return;
            }
            // 64 segments make up a full turn, and 12 rings of side vertices run from Bottom to
            // Top.
            var nSteps = 64UL;
            var nWall = 12UL;

            // CU Calculate circle arc
            var points = new List<Real3>();
            var deltaAngle = 2 * System.Math.PI / nSteps;
            var angles = new List<double>();
            if (!closed)
            {
                // An open sector holds the exact start angle, every multiple of deltaAngle
                // strictly between start and end, and the exact end angle. Multiples that land on
                // an endpoint within tolerance are skipped, so no point is duplicated. For 0° to
                // 180°, deltaAngle is π/32, startFactor moves from 0 to 1 and endFactor from 32 to
                // 31. That gives 0, 31 interior angles and π: 33 angles, the same as the Capacity
                // formula 31 − 1 + 3.
                var startFactor = (long)Function.Ceiling(angleStart / deltaAngle); if (Function.IsApproxEqual(startFactor * deltaAngle, angleStart)) startFactor++;
                var endFactor = (long)Function.Floor(angleEnd / deltaAngle); if (Function.IsApproxEqual(endFactor * deltaAngle, angleEnd)) endFactor--;

                angles.Capacity = (int)(endFactor - startFactor) + 2 + 1;
                angles.Add(angleStart);
                for (var factor = startFactor; factor <= endFactor; factor++)
                {
                    var a = factor * deltaAngle;
                    angles.Add(a);
                }
                angles.Add(angleEnd);
            }
            else
            {
                // A closed circle takes exactly 64 evenly spaced angles from 0 up to, but not
                // including, 2π, so the modulo indexing below joins the last point back to the
                // first.
                angles.Capacity = (int)nSteps;
                for (var i = 0UL; i < nSteps; i++)
                {
                    angles.Add(i * deltaAngle);
                }
            }

            var nShape = (ulong)angles.Count;

            points.Capacity = (int)nShape;
            for (var i = 0; i < angles.Count; i++)
            {
                // Rotating the unit X1 vector about X3 turns each angle into a unit-circle point
                // in the X1–X2 plane.
                points.Add(Quaternion.FromAxisAngle(Real3.PositiveX3, angles[i]) * Real3.PositiveX1);
            }

            // GN Build Mesh
            var endShape = nShape;

            // Each cap list holds the arc points scaled by Radius, followed by one centre vertex
            // at index points.Count (endShape), around which the cap triangles fan.
            var vertices0 = new List<Real3>(points.Count + 1);
            var normals0 = new List<Real3>(points.Count + 1);
            var triangles0 = new List<Natural3>(points.Count);
            var edges0 = new List<Natural2>(points.Count);
            for (var i = 0; i < points.Count; i++)
            {
                vertices0.Add(points[i] * Radius + new Real3(0.0, 0.0, Bottom));
                normals0.Add(Real3.NegativeX3);
            }
            vertices0.Add(new Real3(0.0, 0.0, Bottom));
            normals0.Add(Real3.NegativeX3);

            var vertices1 = new List<Real3>(points.Count + 1);
            var normals1 = new List<Real3>(points.Count + 1);
            var triangles1 = new List<Natural3>(points.Count);
            var edges1 = new List<Natural2>(points.Count);

            for (var i = 0; i < points.Count; i++)
            {
                vertices1.Add(points[i] * Radius + new Real3(0.0, 0.0, Top));
                normals1.Add(Real3.PositiveX3);
            }
            vertices1.Add(new Real3(0.0, 0.0, Top));
            normals1.Add(Real3.PositiveX3);

            // endTopIndex equals endShape; both name the centre vertex of their own cap.
            var endTopIndex = (ulong)points.Count;

            var sideVertices = new List<Real3>(points.Count * (int)nWall);
            var sideNormals = new List<Real3>(points.Count * (int)nWall);
            var sideTriangles = new List<Natural3>(2 * points.Count * (int)nWall);

            var startVertices = new List<Real3>(4);
            var startNormals = new List<Real3>(4);
            var startTriangles = new List<Natural3>(2);
            var startEdges = new List<Natural2>(4);

            var endVertices = new List<Real3>(4);
            var endNormals = new List<Real3>(4);
            var endTriangles = new List<Natural3>(2);
            var endEdges = new List<Natural2>(3);

            // Side vertices are stored ring by ring: vertex i of ring j sits at index j * endShape
            // + i. Because z steps by (Top − Bottom) / 11, ring 0 lies at Bottom and ring 11 at
            // Top.
            for (var j = 0UL; j < nWall; j++)
            {
                var z = j * (Top - Bottom) / (nWall - 1);
                for (var i = 0UL; i < (ulong)points.Count; i++)
                {
                    var p = points[(int)i] * Radius;
                    sideVertices.Add(new Real3(p.X1, p.X2, Bottom + z));
                    // The normal is the radial vector p itself, pointing away from the axis.
                    var normal = p;
                    sideNormals.Add(normal);
                }
            }

            if (!closed)
            {
                // ❯ Front at the start of the circle arc
                var corner0 = vertices0[0];
                var corner1 = vertices1[0];
                var corner2 = vertices1[(int)endShape];
                var corner3 = vertices0[(int)endShape];
                // Each front is the rectangle from an arc end edge to the axis: the arc point at
                // Bottom and at Top, then the top centre and the bottom centre. For the start
                // front the normal is (upward edge) × (edge toward the centre). At angle 0 this is
                // X3 × −X1 = −X2, which faces away from a sector that sweeps through +X2.
                var frontNormal = Real3.Zero;
                if (Function.IsApproxZero(Radius))
                {
                    frontNormal = Function.ProductCross(corner0 - corner2, corner0 - corner1).Normalized;
                }
                else
                {
                    frontNormal = Function.ProductCross(corner1 - corner0, corner3 - corner0).Normalized;
                }
                startVertices.Add(corner0);
                startNormals.Add(frontNormal);
                startVertices.Add(corner1);
                startNormals.Add(frontNormal);
                startVertices.Add(corner2);
                startNormals.Add(frontNormal);
                startVertices.Add(corner3);
                startNormals.Add(frontNormal);
                // Two triangles split the rectangle corner0–corner1–corner2–corner3, and four
                // edges outline it.
                startTriangles.Add(new Natural3(0, 1, 2));
                startTriangles.Add(new Natural3(0, 2, 3));
                startEdges.Add(new Natural2(0, 1));
                startEdges.Add(new Natural2(1, 2));
                startEdges.Add(new Natural2(2, 3));
                startEdges.Add(new Natural2(3, 0));

                // ❯ Front at the end of the circle arc
                corner0 = vertices0[(int)endShape - 1];
                corner1 = vertices1[(int)endShape - 1];
                corner2 = vertices1[(int)endShape];
                corner3 = vertices0[(int)endShape];
                if (Function.IsApproxZero(Radius))
                {
                    frontNormal = Function.ProductCross(corner0 - corner1, corner0 - corner2).Normalized;
                }
                else
                {
                    // The operands are swapped relative to the start front so the normal again
                    // faces out of the sector: at 180° the arc point is −X1, and X1 × X3 gives
                    // −X2.
                    frontNormal = Function.ProductCross(corner3 - corner0, corner1 - corner0).Normalized;
                }
                endVertices.Add(corner0);
                endNormals.Add(frontNormal);
                endVertices.Add(corner1);
                endNormals.Add(frontNormal);
                endVertices.Add(corner2);
                endNormals.Add(frontNormal);
                endVertices.Add(corner3);
                endNormals.Add(frontNormal);
                // These triangles are wound opposite to the start front's, matching its mirrored
                // normal.
                endTriangles.Add(new Natural3(0, 2, 1));
                endTriangles.Add(new Natural3(0, 3, 2));
                // Only three edges are added: the axis segment between the two centres (corners 2
                // and 3) is left out here because the start front already outlines it.
                endEdges.Add(new Natural2(0, 1));
                endEdges.Add(new Natural2(1, 2));
                endEdges.Add(new Natural2(3, 0));

                // Each fan triangle joins an arc point, the centre and the next index. The bottom
                // order (i, centre, i+1) and the top order (centre, i, i+1) run in opposite
                // directions, so the two caps face opposite ways.
                for (var i = 0UL; i < endShape; i++)
                {
                    triangles0.Add(new Natural3(i, endShape, i + 1));
                }
                for (var i = 0UL; i < endTopIndex; i++)
                {
                    triangles1.Add(new Natural3(endTopIndex, i, i + 1));
                }

                // Each quad between columns i and i+1 of rings j and j+1 becomes two triangles.
                // The open wall stops at column endShape − 2, so no face joins the last arc point
                // back to the first. With 33 points, j = 0 and i = 0 give t1 (34, 0, 1) and t2
                // (33, 0, 34).
                for (var j = 0UL; j < nWall - 1; j++)
                {
                    for (var i = 0UL; i < endShape - 1; i++)
                    {
                        var t1 = new Natural3((j + 1) * endShape + i + 1, j * endShape + i, j * endShape + i + 1);
                        var t2 = new Natural3((j + 1) * endShape + i, j * endShape + i, (j + 1) * endShape + i + 1);
                        sideTriangles.Add(t1);
                        sideTriangles.Add(t2);
                    }
                }

                for (var i = 0UL; i < endShape; i++)
                {
                    edges0.Add(new Natural2(i, i + 1));
                }
                for (var i = 0UL; i < endTopIndex; i++)
                {
                    edges1.Add(new Natural2(i, i + 1));
                }
            }
            else
            {
                for (var i = 0UL; i < endShape; i++)
                {
                    // In the closed fan, % endShape sends the last point's neighbour back to point
                    // 0 instead of to the centre index.
                    triangles0.Add(new Natural3(i, endShape, (i + 1) % endShape));
                }
                for (var i = 0UL; i < endTopIndex; i++)
                {
                    triangles1.Add(new Natural3(endTopIndex, i, (i + 1) % endTopIndex));
                }

                for (var j = 0UL; j < nWall - 1; j++)
                {
                    for (var i = 0UL; i < endShape; i++)
                    {
                        // The modulo on the column closes the wall seam: with 64 points, j = 0 and
                        // i = 63 give t1 (64, 63, 0) and t2 (127, 63, 64).
                        var t1 = new Natural3((j + 1) * endShape + (i + 1) % endShape, j * endShape + i, j * endShape + (i + 1) % endShape);
                        var t2 = new Natural3((j + 1) * endShape + i, j * endShape + i, (j + 1) * endShape + (i + 1) % endShape);
                        sideTriangles.Add(t1);
                        sideTriangles.Add(t2);
                    }
                }

                for (var i = 0UL; i < endShape; i++)
                {
                    edges0.Add(new Natural2(i, (i + 1) % endShape));
                }
                for (var i = 0UL; i < endTopIndex; i++)
                {
                    edges1.Add(new Natural2(i, (i + 1) % endTopIndex));
                }
            }

            // GN Set data
            foreach (var node in Children)
            {
                // Each child gets the data for its role: the base facing NegativeX3 gets the
                // bottom cap and the one facing PositiveX3 gets the top cap. Children whose Mesh
                // is null are skipped.
                if (node is ClippingCylinderBase cylinder)
                {
                    if (cylinder.Mesh != null)
                    {
                        if (cylinder.Direction == Real3.Direction.NegativeX3)
                            cylinder.Mesh.SetData((ulong)vertices0.Count, (ulong)edges0.Count, (ulong)triangles0.Count,
                                vertices0.ToArray(), normals0.ToArray(), edges0.ToArray(), triangles0.ToArray());
                        else if (cylinder.Direction == Real3.Direction.PositiveX3)
                        {
                            cylinder.Mesh.SetData((ulong)vertices1.Count, (ulong)edges1.Count, (ulong)triangles1.Count,
                                vertices1.ToArray(), normals1.ToArray(), edges1.ToArray(), triangles1.ToArray());
                        }
                    }
                    continue;
                }
                if (node is ClippingCylinderSide side)
                {
                    if (side.Mesh != null)
                    {
                        // The side wall is set as a surface only, with no edge list.
                        side.Mesh.SetSurfaceData((ulong)sideVertices.Count, (ulong)sideTriangles.Count,
                            sideVertices.ToArray(), sideNormals.ToArray(), sideTriangles.ToArray());
                    }
                    continue;
                }
                if (node is ClippingCylinderFront front)
                {
                    if (front.Mesh != null)
                    {
                        // A closed cylinder has no fronts, so their meshes are emptied rather than
                        // left showing an earlier sector.
                        if (closed)
                        {
                            front.Mesh.Clear();
                        }
                        else if (front.Type is ClippingCylinderFront.FrontType.Start)
                        {
                            front.Mesh.SetData((ulong)startVertices.Count, (ulong)startEdges.Count, (ulong)startTriangles.Count,
                                startVertices.ToArray(), startNormals.ToArray(), startEdges.ToArray(), startTriangles.ToArray());
                        }
                        else if (front.Type is ClippingCylinderFront.FrontType.End)
                        {
                            front.Mesh.SetData((ulong)endVertices.Count, (ulong)endEdges.Count, (ulong)endTriangles.Count,
                                endVertices.ToArray(), endNormals.ToArray(), endEdges.ToArray(), endTriangles.ToArray());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both handlers ignore the new value and rebuild from the current properties; they differ
        /// only in the argument type their property raises.
        /// </summary>
        private void HandleShapeChanged(object sender, ValueChangedArgs<double> e)
            => UpdateMesh();

        private void HandleClosedPropertyChanged(object sender, ValueChangedArgs<Logical> e)
            => UpdateMesh();

        /// <summary>
        /// Properties are created and registered first, then the child surfaces are parented, and
        /// only then are handlers attached and the mesh built. This way UpdateMesh finds the
        /// children, and no rebuild runs while the properties are still being initialised.
        /// </summary>
        public ClippingCylinder()
            : base()
        {
            Name = "ClippingCylinder";

            {
                var property = new PropertyReal { Value = -1, Caption = Format.Caption("Bottom") };

                AddFeature(property);

                BottomProperty = property;
            }

            {
                var property = new PropertyReal { Value = 1, Caption = Format.Caption("Top") };

                AddFeature(property);
                TopProperty = property;
            }
            {
                var property = new PropertyReal { Value = 0.5, Coercion = x => x < 0 ? 1e-06 : x, Caption = Format.Caption("Radius") };

                AddFeature(property);
                RadiusProperty = property;
            }
            {
                // The initializer sets Value before Coercion, so the default is stored before the
                // lambda exists; the lambda reads AngleEnd, whose property is only assigned
                // further below. After that, a start more than 180° away from AngleEnd is refused
                // and the current AngleStart is kept. With AngleEnd 180, a start of 10 is accepted
                // and −20 is refused.
                var property = new PropertyReal { Value = 0, Unit = "deg", Coercion = x => Function.Abs(AngleEnd - x) > 180 ? AngleStart : x, Caption = Format.Caption("AngleStart") };

                AddFeature(property);
                AngleStartProperty = property;
            }
            {
                // This mirrors the start rule: with AngleStart 0, an end of 200 is refused for
                // being more than 180° away, while 150 is accepted.
                var property = new PropertyReal { Value = 180, Unit = "deg", Coercion = x => Function.Abs(x - AngleStart) > 180 ? AngleEnd : x, Caption = Format.Caption("AngleEnd") };

                AddFeature(property);
                AngleEndProperty = property;
            }
            {
                var property = new PropertyLogical { Value = Logical.True, Caption = Format.Caption("Closed") };

                AddFeature(property);
                ClosedProperty = property;
            }

            // surfaceZ becomes the bottom cap and surfaceX the top cap, through the Direction that
            // UpdateMesh matches on.
            var surfaceZ = new ClippingCylinderBase(Real3.Direction.NegativeX3);
            var surfaceX = new ClippingCylinderBase(Real3.Direction.PositiveX3);

            var side = new ClippingCylinderSide();
            var front0 = new ClippingCylinderFront(ClippingCylinderFront.FrontType.Start);
            var front1 = new ClippingCylinderFront(ClippingCylinderFront.FrontType.End);

            surfaceZ.Parent = this;
            surfaceX.Parent = this;
            side.Parent = this;
            front0.Parent = this;
            front1.Parent = this;

            BottomProperty.ValueChanged += HandleShapeChanged;
            TopProperty.ValueChanged += HandleShapeChanged;
            RadiusProperty.ValueChanged += HandleShapeChanged;
            AngleStartProperty.ValueChanged += HandleShapeChanged;
            AngleEndProperty.ValueChanged += HandleShapeChanged;
            ClosedProperty.ValueChanged += HandleClosedPropertyChanged;

            // Builds the first meshes from the defaults: a closed cylinder from −1 to 1 with
            // radius 0.5.
            UpdateMesh();
        }

    }
}
