namespace Ixbera.Main
{
    using System;
    using Ixbera.Base.Math;
    using Ixbera.Main.Data;
    using Ixbera.Main.Design;

    public sealed class GizmoShadowCopy : GizmoEntity
    {
        public ITransformable Original { get; private set; }

        public Constraint Constraint { get; set; }

        public GizmoShadowCopy(ITransformable original, Constraint constraint = null)
        {
            Original = original ?? throw new ArgumentNullException(nameof(original));
            Constraint = constraint;
            Visible = false;

            if (Mesh != null)
            {
                if (Original.Mesh != null)
                {
                    MeshHelper.Copy(Original.Mesh, Mesh);
                }
                else
                {
                    Mesh.Clear();
                }
            }

            Transform.GlobalPosition = Original.Transform.GlobalPosition;
            Transform.GlobalRotation = Original.Transform.GlobalRotation;
            Transform.GlobalScale = Original.Transform.GlobalScale;

            // Installed after the position is copied, so the initial copy is kept as is and only
            // later writes get snapped; a null Constraint leaves every position unchanged.
            Transform.GlobalPositionProperty.Coercion = ApplyConstraint;
        }

        protected override void OnDestroy()
        {
            Original = null;
            Constraint = null;
            Parent = null;
            base.OnDestroy();
        }

        private Real3 ApplyConstraint(Real3 newPosition)
        {
            if ((Constraint != null) &&
                 Constraint.TryFindProjection(newPosition, out var snapPosition))
            {
                return snapPosition;
            }
            else
            {
                return newPosition;
            }
        }
    }
}
