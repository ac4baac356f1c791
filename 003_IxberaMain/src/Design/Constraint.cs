/*
 * Provides the common base for geometric design constraints and the algebra that intersects them.
 * Each constraint owns a Visible property that is mirrored onto its gizmo by a handler attached in
 * OnInitialize and detached in OnDestroy. It also exposes a ParameterChanged event that subclasses
 * raise when their geometry changes. The static Intersection overloads build new constraints from
 * pairs of planes, lines and points, and callers reach them through the & operator or the
 * two-argument dispatcher. The enumerable form folds a whole sequence with &, and subclasses
 * supply cloning, projection and persistence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Physics;
using Ixbera.Base.Text;

namespace Ixbera.Main.Design
{
    public abstract class Constraint : LayoutElement
    {
        /// <summary>
        /// Backing delegate for ParameterChanged, kept private so that only
        /// RaiseParameterChangedEvent can fire it.
        /// </summary>
        private EventHandler _ParameterChanged;

        public event EventHandler ParameterChanged
        {
            add { _ParameterChanged += value; }
            remove { _ParameterChanged -= value; }
        }

        /// <summary>
        /// The gizmo is stored in the inherited GizmoProperty, and the setter is protected so each
        /// subclass creates and releases its own gizmo.
        /// </summary>
        public ConstraintGizmo Gizmo
        {
            get => GizmoProperty.Value as ConstraintGizmo;
            protected set => GizmoProperty.Value = value;
        }

        public bool Visible
        {
            get => VisibleProperty.Boolean;
            set => VisibleProperty.Boolean = value;
        }

        public IPropertyLogical VisibleProperty { get; }

        /// <summary>
        /// Subclasses call this when a geometric parameter changes; with no subscribers the
        /// null-conditional makes it a no-op.
        /// </summary>
        protected void RaiseParameterChangedEvent()
        {
            _ParameterChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Base initialization runs first, and then the Visible handler is attached so later
        /// toggles reach the gizmo.
        /// </summary>
        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);
            SubscribeEvents();
        }

        /// <summary>
        /// The handler is detached before base teardown so that a Visible change during destruction
        /// cannot touch a gizmo that is being released.
        /// </summary>
        protected override void OnDestroy()
        {
            UnsubscribeEvents();
            base.OnDestroy();
        }

        private void SubscribeEvents()
        {
            VisibleProperty.ValueChanged += HandleVisibleChanged;
        }

        private void UnsubscribeEvents()
        {
            VisibleProperty.ValueChanged -= HandleVisibleChanged;
        }

        /// <summary>
        /// Folds the sequence with &amp;, starting from the first item; the loop intersects that
        /// item with itself as well, which for a plane, line or point yields the same geometry. An
        /// empty sequence gives null, not a ConstraintEmpty.
        /// </summary>
        public static Constraint Intersection(IEnumerable<Constraint> constraints)
        {
            if (constraints.Count() > 0)
            {
                var constraint = constraints.First();
                foreach (var item in constraints)
                    constraint = constraint & item;
                return constraint;
            }
            return null;
        }

        /// <summary>
        /// Dispatches on runtime types so that the plane argument always comes first and a line
        /// comes before a point, which lets one overload cover each unordered pair. Any pair
        /// involving a ConstraintEmpty, or any other unmatched type, falls through to a new
        /// ConstraintEmpty.
        /// </summary>
        public static Constraint Intersection(Constraint constraint1, Constraint constraint2)
        {
            if (constraint1 is ConstraintPlane)
            {
                if (constraint2 is ConstraintPlane)
                {
                    return Constraint.Intersection(constraint1 as ConstraintPlane,
                        constraint2 as ConstraintPlane);
                }
                if (constraint2 is ConstraintLine)
                {
                    return Constraint.Intersection(constraint1 as ConstraintPlane,
                        constraint2 as ConstraintLine);
                }
                if (constraint2 is ConstraintPoint)
                {
                    return Constraint.Intersection(constraint1 as ConstraintPlane,
                        constraint2 as ConstraintPoint);
                }
            }
            else if (constraint2 is ConstraintPlane)
            {
                if (constraint1 is ConstraintLine)
                {
                    return Constraint.Intersection(constraint2 as ConstraintPlane,
                        constraint1 as ConstraintLine);
                }
                if (constraint1 is ConstraintPoint)
                {
                    return Constraint.Intersection(constraint2 as ConstraintPlane,
                        constraint1 as ConstraintPoint);
                }
            }
            else if (constraint1 is ConstraintLine)
            {
                if (constraint2 is ConstraintLine)
                {
                    return Constraint.Intersection(constraint1 as ConstraintLine,
                        constraint2 as ConstraintLine);
                }
                if (constraint2 is ConstraintPoint)
                {
                    return Constraint.Intersection(constraint1 as ConstraintLine,
                        constraint2 as ConstraintPoint);
                }
            }
            else if (constraint2 is ConstraintLine)
            {
                if (constraint1 is ConstraintPoint)
                {
                    return Constraint.Intersection(constraint2 as ConstraintLine,
                        constraint1 as ConstraintPoint);
                }
            }
            else if (constraint1 is ConstraintPoint)
            {
                if (constraint2 is ConstraintPoint)
                {
                    return Constraint.Intersection(constraint1 as ConstraintPoint,
                        constraint2 as ConstraintPoint);
                }
            }
            // Reached for every combination that the branches above do not match, including all
            // pairs with an empty constraint.
            return new ConstraintEmpty();
        }

        /// <summary>
        /// Plane with plane yields the first plane when they coincide, Empty when they are parallel
        /// and apart, and otherwise their line of intersection.
        /// </summary>
        public static Constraint Intersection(ConstraintPlane plane1, ConstraintPlane plane2)
        {
            // The cross product of the normals is perpendicular to both, so it is the direction of
            // the common line, and it is near zero only when the planes are parallel.
            var n0 = Function.ProductCross(plane1.Normal, plane2.Normal);
            if (Function.IsApproxZero(n0))
            {
                // For parallel planes, the offset between supports lying in plane1 means the
                // planes coincide.
                var dir = plane1.Support - plane2.Support;
                if (Function.IsApproxZero(Function.ProductDot(plane1.Normal, dir)))
                    return plane1;
                return new ConstraintEmpty();
            }
            // Writes each plane as n·x = d so that a point on both planes solves two linear
            // equations.
            var d1 = Function.ProductDot(plane1.Normal, plane1.Support);
            var d2 = Function.ProductDot(plane2.Normal, plane2.Support);
            // Picks the axis where the line direction has its largest magnitude, sets that
            // coordinate of the point to zero and solves the remaining 2x2 system; dividing by the
            // largest component keeps the division well conditioned. Example: normals (0,0,1) and
            // (1,0,0) with supports (0,0,2) and (5,0,0) give d1=2, d2=5 and n0=(0,1,0), so i=2 and
            // p0=(5,0,2).
            int i = 1;
            var abs = Function.Abs(n0);
            if (abs.X2 > abs.X1)
            {
                if (abs.X3 > abs.X2)
                    i = 3;
                else
                    i = 2;
            }
            else if (abs.X3 > abs.X1)
                i = 3;
            // Every case below overwrites this value, because i is always 1, 2 or 3.
            var p0 = Real3.Zero;
            switch (i)
            {
                case 1:
                    p0 = new Real3(
                        0,
                        (d1 * plane2.Normal.X3 - d2 * plane1.Normal.X3) / n0.X1,
                        (d2 * plane1.Normal.X2 - d1 * plane2.Normal.X2) / n0.X1
                        );
                    break;
                case 2:
                    p0 = new Real3(
                        (d2 * plane1.Normal.X3 - d1 * plane2.Normal.X3) / n0.X2,
                        0,
                        (d1 * plane2.Normal.X1 - d2 * plane1.Normal.X1) / n0.X2
                        );
                    break;
                case 3:
                    p0 = new Real3(
                        (d1 * plane2.Normal.X2 - d2 * plane1.Normal.X2) / n0.X3,
                        (d2 * plane1.Normal.X1 - d1 * plane2.Normal.X1) / n0.X3,
                        0
                        );
                    break;
            }
            // The Direction setter's coercion normalizes n0, and this line is built by its
            // constructor alone, without the naming, initialization and project link that
            // ConstraintLine.Create performs.
            return new ConstraintLine()
            {
                Support = p0,
                Direction = n0,
            };
        }

        /// <summary>
        /// Plane with line yields a point where the line crosses the plane, a copy of the line when
        /// it lies in the plane, and Empty when it runs parallel outside the plane.
        /// </summary>
        public static Constraint Intersection(ConstraintPlane plane, ConstraintLine line)
        {
            // A direction perpendicular to the normal means the line is parallel to the plane.
            if (Function.IsApproxZero(Function.ProductDot(plane.Normal, line.Direction)))
            {
                if (Function.IsApproxZero(Function.ProductDot(plane.Support - line.Support, plane.Normal)))
                {
                    return new ConstraintLine()
                    {
                        Support = line.Support,
                        Direction = line.Direction,
                    };
                }
                return new ConstraintEmpty();
            }
            // Solves n·(L + t·D - P) = 0 for t = a/b. Example: plane normal (0,0,1) with support
            // (0,0,2), and a line from the origin along (0,0,1), give a=2, b=1 and the point
            // (0,0,2).
            var a = Function.ProductDot(plane.Support - line.Support, plane.Normal);
            var b = Function.ProductDot(line.Direction, plane.Normal);
            return new ConstraintPoint()
            {
                Position = line.Support + line.Direction * (a / b),
            };
        }

        /// <summary>
        /// The point survives only if projecting it onto the plane leaves it in place, meaning it
        /// already lies on the plane.
        /// </summary>
        public static Constraint Intersection(ConstraintPlane plane, ConstraintPoint vertex)
        {
            if (plane.TryFindProjection(vertex.Position, out var proj) &&
                Function.IsApproxEqual(vertex.Position, proj))
            {
                return new ConstraintPoint()
                {
                    Position = vertex.Position,
                };
            }
            return new ConstraintEmpty();
        }

        public static Constraint Intersection(ConstraintPlane plane, ConstraintEmpty empty)
        {
            return new ConstraintEmpty();
        }

        /// <summary>
        /// Line with line uses the closest-point parameters of the two lines, with w0 as the offset
        /// between their supports.
        /// </summary>
        public static Constraint Intersection(ConstraintLine line1, ConstraintLine line2)
        {
            var w0 = line1.Support - line2.Support;
            var a = Function.ProductDot(line1.Direction, line1.Direction);
            var b = Function.ProductDot(line1.Direction, line2.Direction);
            var c = Function.ProductDot(line2.Direction, line2.Direction);
            var d = Function.ProductDot(line1.Direction, w0);
            var e = Function.ProductDot(line2.Direction, w0);
            // The determinant is zero exactly when the directions are parallel, since a·c - b² is
            // |D1|²|D2|² sin²θ.
            var det = a * c - b * b;
            // For parallel lines the result is line1 only when line2's support lies on it;
            // parallel lines that are apart drop to Empty.
            if (Function.IsApproxZero(det))
            {
                if (line1.TryFindProjection(line2.Support, out var proj) && Function.IsApproxEqual(line2.Support, proj))
                    return line1;
            }
            else
            {
                // t1 and t2 locate the mutually closest points. Example: line1 through (0,0,0)
                // along (1,0,0) and line2 through (2,-1,0) along (0,1,0) give w0=(-2,1,0), a=c=1,
                // b=0, d=-2, e=1 and det=1, so t1=2 and t2=1, and both points are (2,0,0).
                var t1 = (b * e - c * d) / det;
                var t2 = (a * e - b * d) / det;
                var p1 = line1.Support + t1 * line1.Direction;
                var p2 = line2.Support + t2 * line2.Direction;
                // Skew lines have distinct closest points, so they give Empty.
                if (Function.IsApproxEqual(p1, p2))
                {
                    return new ConstraintPoint()
                    {
                        Position = p1,
                    };
                }
            }
            return new ConstraintEmpty();
        }

        /// <summary>
        /// The point survives only if it already lies on the line, that is, its projection onto the
        /// line is itself.
        /// </summary>
        public static Constraint Intersection(ConstraintLine line, ConstraintPoint vertex)
        {
            if (line.TryFindProjection(vertex.Position, out var proj) &&
                Function.IsApproxEqual(vertex.Position, proj))
            {
                return new ConstraintPoint()
                {
                    Position = vertex.Position,
                };
            }
            return new ConstraintEmpty();
        }

        public static Constraint Intersection(ConstraintLine line, ConstraintEmpty empty)
        {
            return new ConstraintEmpty();
        }

        /// <summary>
        /// Two points meet only when their positions are approximately equal.
        /// </summary>
        public static Constraint Intersection(ConstraintPoint vertex1, ConstraintPoint vertex2)
        {
            if (Function.IsApproxEqual(vertex1.Position, vertex2.Position))
                return new ConstraintPoint()
                {
                    Position = vertex1.Position,
                };
            return new ConstraintEmpty();
        }

        public static Constraint Intersection(ConstraintPoint vertex, ConstraintEmpty empty)
        {
            return new ConstraintEmpty();
        }

        public static Constraint Intersection(ConstraintEmpty empty1, ConstraintEmpty empty2)
        {
            return new ConstraintEmpty();
        }

        /// <summary>
        /// Copies the property value onto the gizmo so that toggling Visible shows or hides the
        /// constraint in the view.
        /// </summary>
        private void HandleVisibleChanged(object sender, ValueChangedArgs<Logical> args)
        {
            Gizmo.Visible = Visible;
        }

        /// <summary>
        /// Lets callers write a &amp; b, and it is the operator that the sequence overload folds
        /// with.
        /// </summary>
        public static Constraint operator &(Constraint constraint1, Constraint constraint2)
        {
            return Intersection(constraint1, constraint2);
        }

        /// <summary>
        /// Implementations create a new constraint in the given project and shift its position by
        /// the offset.
        /// </summary>
        public abstract Constraint Clone(Project project, Real3 offset);

        /// <summary>
        /// Implementations return false when they cannot produce a point on the constraint.
        /// </summary>
        public abstract bool TryFindProjection(Real3 vertex, out Real3 projection);

        public abstract bool TryFindProjection(WorldRay ray, out Real3 projection);

        /// <summary>
        /// Hides the base method with new so the persistence attributes bind to this type, and adds
        /// no fields beyond the LayoutElement data.
        /// </summary>
        [EntityDeserialization]
        public static new void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            LayoutElement.Deserialize(context, entity);
        }

        [EntitySerialization]
        public static new void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            LayoutElement.Serialize(context, entity);
        }

        /// <summary>
        /// Uses a freshly generated id; the id overload is used when an entity is rebuilt with a
        /// known id.
        /// </summary>
        public Constraint() : this(UniqueId.CreateFromPRNG())
        {
        }

        public Constraint(UniqueId id) : base(id)
        {
            // Every constraint starts visible and shows visibility glyphs for the true and false
            // states.
            VisibleProperty = AddFeature<PropertyLogical>(-1, property =>
            {
                property.Caption = Format.Caption("Visible");
                property.GlyphFalse = GlyphType.VisibilityFalse;
                property.GlyphTrue = GlyphType.VisibilityTrue;
                property.Boolean = true;
            });
        }
    }
}
