/*
 * Keeps an axis-aligned box in the ShapeProperty feature and a set of child ClippingBoxPlane
 * entities, created for each Real3.Direction value, each holding a four-vertex quad mesh on one
 * face of the box. Shape is changed by ResetVolume, MovePlane, Animate or the Shape setter, and
 * every one of these goes through ShapeProperty, whose ValueChanged handler rebuilds each plane's
 * mesh from the new box through UpdateMesh. MovePlane is what a dragged ClippingBoxPlane calls,
 * passing its own direction, so positive directions move the Min corner and negative ones move the
 * Max corner. Animate writes Shape at every step, so each step also triggers a mesh rebuild.
 */
namespace Ixbera.Main.Engine
{
    using System.Collections.Generic;
    using Ixbera.Base;
    using Ixbera.Base.Async;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Math;
    using Ixbera.Base.Text;
    using Ixbera.Main.Data;

    /// <summary>
    /// Represents a clipping box.
    /// </summary>
    public sealed class ClippingBox : WorkspaceEntity
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ClippingBox"/> class.
        /// </summary>
        public ClippingBox()
        {
            this.Name = "ClippingBox";

            this.ShapeProperty = new PropertyAlignedBox
            {
                Caption = Format.Caption("Shape"),
                Value = AlignedBox.CentralUnitCube,
            };

            this.AddFeature(this.ShapeProperty);
            // The handler is attached after the initial cube is set, so that starting value
            // reaches the planes only through CreatePlanes on the next line; CreatePlanes has to
            // run after ShapeProperty exists because UpdateMesh reads this.Shape.
            this.ShapeProperty.ValueChanged += new ValueChangedHandler<AlignedBox>(this.HandleShapeChanged);
            this.CreatePlanes();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the shape of this <see cref="ClippingBox"/> instance.
        /// </summary>
        public AlignedBox Shape
        {
            get
            {
                return this.ShapeProperty.Value;
            }

            set
            {
                // Writing through the property routes the change to HandleShapeChanged, so every
                // caller that sets Shape also refreshes the plane meshes.
                this.ShapeProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="PropertyAlignedBox"/> of this <see cref="ClippingBox"/> instance.
        /// </summary>
        public PropertyAlignedBox ShapeProperty
        {
            get;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Resets the <see cref="ClippingBox"/> volume to the given <see cref="AlignedBox"/>.
        /// </summary>
        /// <param name="bounds">The <see cref="AlignedBox"/> bounds.</param>
        public void ResetVolume(AlignedBox bounds)
        {
            // Grows the box by 5% of the bounds' diagonal on every side, with the same padding on
            // each axis: a Diagonal of 3 gives padding 0.15, turning Min (0,0,0) and Max (2,2,1)
            // into (-0.15,-0.15,-0.15) and (2.15,2.15,1.15).
            double p = 0.05;
            double padding = bounds.Diagonal * p;
            Real3 min = bounds.Min - (Real3.One * padding);
            Real3 max = bounds.Max + (Real3.One * padding);
            this.Shape = AlignedBox.FromLimits(min, max);
        }

        /// <summary>
        /// Move the corresponding plane in the direction along. The movement is restricted,
        /// such that the plane cannot pass another.
        /// </summary>
        /// <param name="direction">The direction of the plane.</param>
        /// <param name="position">The position in world space to go to.</param>
        public void MovePlane(Real3.Direction direction, Real3 position)
        {
            // u is the smallest gap kept between opposite faces on the moved axis, so a dragged
            // face stops 0.1 short of the face opposite it instead of crossing it.
            double u = 0.1;
            // Positive directions adjust only Min and negative directions only Max; a direction
            // matching none of the six branches leaves Shape unchanged.
            if (direction == Real3.Direction.PositiveX1)
            {
                // The offset is the current face coordinate minus the target on this axis, applied
                // along the vector FromDirection gives for this direction.
                double x = this.Shape.Min.X1 - position.X1;
                Real3 min = this.Shape.Min + (Real3.FromDirection(direction) * x);
                // Clamp example: with Max.X1 = 2 and a computed min.X1 of 1.95, the face is held
                // at 1.9.
                if (min.X1 > this.Shape.Max.X1 - u)
                {
                    min = new Real3(this.Shape.Max.X1 - u, min.X2, min.X3);
                }

                this.Shape = AlignedBox.FromLimits(min, this.Shape.Max);
            }

            else if (direction == Real3.Direction.PositiveX2)
            {
                double x = this.Shape.Min.X2 - position.X2;
                Real3 min = this.Shape.Min + (Real3.FromDirection(direction) * x);
                if (min.X2 > this.Shape.Max.X2 - u)
                {
                    min = new Real3(min.X1, this.Shape.Max.X2 - u, min.X3);
                }

                this.Shape = AlignedBox.FromLimits(min, this.Shape.Max);
            }

            else if (direction == Real3.Direction.PositiveX3)
            {
                double x = this.Shape.Min.X3 - position.X3;
                Real3 min = this.Shape.Min + (Real3.FromDirection(direction) * x);
                if (min.X3 > this.Shape.Max.X3 - u)
                {
                    min = new Real3(min.X1, min.X2, this.Shape.Max.X3 - u);
                }

                this.Shape = AlignedBox.FromLimits(min, this.Shape.Max);
            }

            else if (direction == Real3.Direction.NegativeX1)
            {
                // Here the offset is target minus current face, the reverse of the positive
                // branches, and the clamp keeps max at least u above Min: with Min.X1 = 0 and a
                // computed max.X1 of 0.04, the face is held at 0.1.
                double x = position.X1 - this.Shape.Max.X1;
                Real3 max = this.Shape.Max + (Real3.FromDirection(direction) * x);
                if (max.X1 < this.Shape.Min.X1 + u)
                {
                    max = new Real3(this.Shape.Min.X1 + u, max.X2, max.X3);
                }

                this.Shape = AlignedBox.FromLimits(this.Shape.Min, max);
            }

            else if (direction == Real3.Direction.NegativeX2)
            {
                double x = position.X2 - this.Shape.Max.X2;
                Real3 max = this.Shape.Max + (Real3.FromDirection(direction) * x);
                if (max.X2 < this.Shape.Min.X2 + u)
                {
                    max = new Real3(max.X1, this.Shape.Min.X2 + u, max.X3);
                }

                this.Shape = AlignedBox.FromLimits(this.Shape.Min, max);
            }

            else if (direction == Real3.Direction.NegativeX3)
            {
                double x = position.X3 - this.Shape.Max.X3;
                Real3 max = this.Shape.Max + (Real3.FromDirection(direction) * x);
                if (max.X3 < this.Shape.Min.X3 + u)
                {
                    max = new Real3(max.X1, max.X2, this.Shape.Min.X3 + u);
                }

                this.Shape = AlignedBox.FromLimits(this.Shape.Min, max);
            }
        }

        /// <summary>
        /// Animates an animation.
        /// </summary>
        /// <param name="bounds">The bounds of the animation.</param>
        /// <param name="speed">The speed of the animation.</param>
        /// <returns>An <see cref="ITask"/> instance.</returns>
        public ITask Animate(AlignedBox bounds, double speed)
        {
            // The body has no break or return; between Shape writes it only calls CheckStatus and
            // Sleep on the execution object.
            return new ParallelTask("Clipping Animation", execution =>
            {
                // k is the blend factor from bounds toward the current target, and n counts
                // completed cycles, choosing which of the three targets is used.
                double k = 0.0;
                int n = 0;
                // Each target keeps bounds.Min and pulls one Max component down to the Min value,
                // flattening the box along X, then Y, then Z.
                var targets = new AlignedBox[]
                {
                    AlignedBox.FromLimits(bounds.Min, new Real3(bounds.Min.X, bounds.Max.Y, bounds.Max.Z)),
                    AlignedBox.FromLimits(bounds.Min, new Real3(bounds.Max.X, bounds.Min.Y, bounds.Max.Z)),
                    AlignedBox.FromLimits(bounds.Min, new Real3(bounds.Max.X, bounds.Max.Y, bounds.Min.Z)),
                };

                while (true)
                {
                    // k moves by speed per step and is clamped into [0, 1]; at 1 speed turns
                    // negative so the box reopens, at 0 it turns positive and n advances. With
                    // speed 0.25, k goes 0.25, 0.5, 0.75, 1.0, then back down to 0.0, where n
                    // becomes 1 and Y is flattened next.
                    k = Function.Clamp(k + speed, 0.0, 1.0);

                    if (k >= 1.0)
                    {
                        speed = -Function.Abs(speed);
                    }
                    else if (k <= 0.0)
                    {
                        // A negative starting speed reaches 0 on the first step and so skips
                        // target 0; a zero speed keeps k at 0 and advances n every step without
                        // changing the box.
                        speed = Function.Abs(speed);
                        n++;
                    }

                    // n % targets.Length cycles 0, 1, 2, 0 and so on, so the index stays inside
                    // the array; every target's Min equals bounds.Min, so only max moves.
                    Real3 min = Function.Lerp(bounds.Min, targets[n % targets.Length].Min, k);
                    Real3 max = Function.Lerp(bounds.Max, targets[n % targets.Length].Max, k);
                    // Each assignment fires the shape handler, so all plane meshes are rebuilt
                    // once per animation step.
                    this.Shape = AlignedBox.FromLimits(min, max);

                    execution.CheckStatus();
                    execution.Sleep(10);
                }
            });
        }

        /// <summary>
        /// Updates the mesh.
        /// </summary>
        /// <param name="shape">The shape.</param>
        /// <param name="direction">The direction.</param>
        /// <param name="mesh">The mesh.</param>
        private void UpdateMesh(AlignedBox shape, Real3.Direction direction, IRenderMesh mesh)
        {
            // Builds one face of the box as a quad: four vertices sharing one normal, four
            // boundary edges and two triangles, all indexing into the vertex list.
            var vertices = new List<Real3>();
            var normals = new List<Real3>();
            var lines = new List<Natural2>();
            var tris = new List<Natural3>();

            // A positive direction puts its quad on the Min face of that axis with the normal
            // along the negative axis, and a negative direction puts it on the Max face with the
            // normal along the positive axis; the two faces of an axis use opposite triangle
            // winding.
            if (direction == Real3.Direction.PositiveX1)
            {
                // Vertices.
                vertices.Add(new Real3(shape.Min.X, shape.Min.Y, shape.Min.Z));
                vertices.Add(new Real3(shape.Min.X, shape.Max.Y, shape.Min.Z));
                vertices.Add(new Real3(shape.Min.X, shape.Min.Y, shape.Max.Z));
                vertices.Add(new Real3(shape.Min.X, shape.Max.Y, shape.Max.Z));

                // Normals.
                normals.Add(Real3.NegativeX1);
                normals.Add(Real3.NegativeX1);
                normals.Add(Real3.NegativeX1);
                normals.Add(Real3.NegativeX1);

                // Lines.
                lines.Add(new Natural2(2ul, 3ul));
                lines.Add(new Natural2(3ul, 1ul));
                lines.Add(new Natural2(1ul, 0ul));
                lines.Add(new Natural2(0ul, 2ul));

                // Triangles.
                tris.Add(new Natural3(2ul, 3ul, 1ul));
                tris.Add(new Natural3(1ul, 0ul, 2ul));
            }
            else if (direction == Real3.Direction.NegativeX1)
            {
                // Vertices.
                vertices.Add(new Real3(shape.Max.X, shape.Min.Y, shape.Min.Z));
                vertices.Add(new Real3(shape.Max.X, shape.Max.Y, shape.Min.Z));
                vertices.Add(new Real3(shape.Max.X, shape.Min.Y, shape.Max.Z));
                vertices.Add(new Real3(shape.Max.X, shape.Max.Y, shape.Max.Z));

                // Normals.
                normals.Add(Real3.PositiveX1);
                normals.Add(Real3.PositiveX1);
                normals.Add(Real3.PositiveX1);
                normals.Add(Real3.PositiveX1);

               // Lines.
               lines.Add(new Natural2(0ul, 1ul));
                lines.Add(new Natural2(1ul, 3ul));
                lines.Add(new Natural2(3ul, 2ul));
                lines.Add(new Natural2(2ul, 0ul));

                // Triangles.
                tris.Add(new Natural3(0ul, 1ul, 3ul));
                tris.Add(new Natural3(3ul, 2ul, 0ul));
            }
            else if (direction == Real3.Direction.PositiveX2)
            {
                // Vertices.
                vertices.Add(new Real3(shape.Min.X, shape.Min.Y, shape.Min.Z));
                vertices.Add(new Real3(shape.Max.X, shape.Min.Y, shape.Min.Z));
                vertices.Add(new Real3(shape.Min.X, shape.Min.Y, shape.Max.Z));
                vertices.Add(new Real3(shape.Max.X, shape.Min.Y, shape.Max.Z));

                // Normals.
                normals.Add(Real3.NegativeX2);
                normals.Add(Real3.NegativeX2);
                normals.Add(Real3.NegativeX2);
                normals.Add(Real3.NegativeX2);

                // Lines.
                lines.Add(new Natural2(0ul, 1ul));
                lines.Add(new Natural2(1ul, 3ul));
                lines.Add(new Natural2(3ul, 2ul));
                lines.Add(new Natural2(2ul, 0ul));

                // Triangles.
                tris.Add(new Natural3(0ul, 1ul, 3ul));
                tris.Add(new Natural3(3ul, 2ul, 0ul));
            }
            else if (direction == Real3.Direction.NegativeX2)
            {
                // Vertices.
                vertices.Add(new Real3(shape.Min.X, shape.Max.Y, shape.Min.Z));
                vertices.Add(new Real3(shape.Max.X, shape.Max.Y, shape.Min.Z));
                vertices.Add(new Real3(shape.Min.X, shape.Max.Y, shape.Max.Z));
                vertices.Add(new Real3(shape.Max.X, shape.Max.Y, shape.Max.Z));

                // Normals.
                normals.Add(Real3.PositiveX2);
                normals.Add(Real3.PositiveX2);
                normals.Add(Real3.PositiveX2);
                normals.Add(Real3.PositiveX2);

                // Lines.
                lines.Add(new Natural2(2ul, 3ul));
                lines.Add(new Natural2(3ul, 1ul));
                lines.Add(new Natural2(1ul, 0ul));
                lines.Add(new Natural2(0ul, 2ul));

                // Triangles.
                tris.Add(new Natural3(2ul, 3ul, 1ul));
                tris.Add(new Natural3(1ul, 0ul, 2ul));
            }
            else if (direction == Real3.Direction.PositiveX3)
            {
                // Vertices.
                vertices.Add(new Real3(shape.Min.X, shape.Min.Y, shape.Min.Z));
                vertices.Add(new Real3(shape.Max.X, shape.Min.Y, shape.Min.Z));
                vertices.Add(new Real3(shape.Min.X, shape.Max.Y, shape.Min.Z));
                vertices.Add(new Real3(shape.Max.X, shape.Max.Y, shape.Min.Z));

                // Normals.
                normals.Add(Real3.NegativeX3);
                normals.Add(Real3.NegativeX3);
                normals.Add(Real3.NegativeX3);
                normals.Add(Real3.NegativeX3);

                // Lines.
                lines.Add(new Natural2(2ul, 3ul));
                lines.Add(new Natural2(3ul, 1ul));
                lines.Add(new Natural2(1ul, 0ul));
                lines.Add(new Natural2(0ul, 2ul));

                // Triangles.
                tris.Add(new Natural3(2ul, 3ul, 1ul));
                tris.Add(new Natural3(1ul, 0ul, 2ul));
            }
            else if (direction == Real3.Direction.NegativeX3)
            {
                // Vertices.
                vertices.Add(new Real3(shape.Min.X, shape.Min.Y, shape.Max.Z));
                vertices.Add(new Real3(shape.Max.X, shape.Min.Y, shape.Max.Z));
                vertices.Add(new Real3(shape.Min.X, shape.Max.Y, shape.Max.Z));
                vertices.Add(new Real3(shape.Max.X, shape.Max.Y, shape.Max.Z));

                // Normals.
                normals.Add(Real3.PositiveX3);
                normals.Add(Real3.PositiveX3);
                normals.Add(Real3.PositiveX3);
                normals.Add(Real3.PositiveX3);

                // Lines.
                lines.Add(new Natural2(0ul, 1ul));
                lines.Add(new Natural2(1ul, 3ul));
                lines.Add(new Natural2(3ul, 2ul));
                lines.Add(new Natural2(2ul, 0ul));

                // Triangles.
                tris.Add(new Natural3(0ul, 1ul, 3ul));
                tris.Add(new Natural3(3ul, 2ul, 0ul));
            }

            // A direction matching no branch leaves every list empty, so SetData receives zero
            // counts and empty arrays.
            mesh.SetData((ulong)vertices.Count, (ulong)lines.Count, (ulong)tris.Count, vertices.ToArray(), normals.ToArray(), lines.ToArray(), tris.ToArray());
        }

        /// <summary>
        /// Creates a new set of <see cref="ClippingBoxPlane"/>s.
        /// </summary>
        private void CreatePlanes()
        {
            // One plane is created for each value of Real3.Direction, in enum order.
            foreach (Real3.Direction direction in System.Enum.GetValues(typeof(Real3.Direction)))
            {
                var plane = new ClippingBoxPlane(direction)
                {
                    Parent = this,
                };

                // If a plane has no Mesh the method returns, so that plane and every later
                // direction get no mesh here; that plane has already been given this box as
                // Parent.
                if (plane.Mesh == null)
                {
                    return;
                }

                // Meshes start from the current Shape; later changes reach them through
                // HandleShapeChanged.
                this.UpdateMesh(this.Shape, plane.Direction, plane.Mesh);
            }
        }

        /// <summary>
        /// Occurs when the Shape feature value changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void HandleShapeChanged(object sender, ValueChangedArgs<AlignedBox> e)
        {
            // Update planes.
            foreach (WorkspaceEntity child in this.Children)
            {
                // Only ClippingBoxPlane children are rebuilt and other children are skipped; the
                // mesh is built from this.Shape, not from the event arguments.
                if (child is ClippingBoxPlane plane)
                {
                    this.UpdateMesh(this.Shape, plane.Direction, plane.Mesh);
                }
            }
        }
        #endregion
    }
}
