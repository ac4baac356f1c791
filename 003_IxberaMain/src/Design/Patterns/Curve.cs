/*
 * Implements a curve pattern as a Path subclass that can be cloned onto an edge. Clone clears the
 * edge's automatic assignment and destroys any path the edge already holds. It then builds the
 * copy through Create and copies properties across with CopyProperties. Event subscription is tied
 * to the initialize and destroy lifecycle.
 */
#region Using Directives


using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;

#endregion

namespace Ixbera.Main.Design.Patterns
{
    public class Curve : Path
    {
        public static new InteractiveIcon Icon { get; } = new RenderIcon("DesignCurve");

        //
        // Overrides
        //

        public override Path Clone(ProjectWorkspace workspace, ProjectData data, Edge edge)
        {
            // Auto-assignment is switched off and the edge's old path is destroyed before the new
            // curve is created, so the edge has no path when Create runs; an edge without a path
            // skips the Destroy call.
            edge.AutoAssign = false;
            edge.Path?.Destroy();

            Curve clone = Create(workspace, data, edge);

            CopyProperties(this, clone);

            return clone;
        }

        public override Real3 GetTangent(Profile ifac)
        {
            return default(Real3);
        }

        //
        // Internal
        //

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            // The base class initializes first, so events are subscribed only on a fully
            // initialized path; OnDestroy unsubscribes before base teardown, the reverse order.
            base.OnInitialize(dependencies);

            SubscribeEvents();
        }

        protected override void OnDestroy()
        {
            UnsubscribeEvents();

            base.OnDestroy();
        }

        protected override void UpdateBuilder()
        {
            base.UpdateBuilder();
        }

        private void SubscribeEvents()
        {
        }

        private void UnsubscribeEvents()
        {
        }

        public static void CopyProperties(Curve source, Curve target)
        {
        }

        public static Curve Create(ProjectWorkspace workspace, ProjectData editor, Edge edge)
        {
            return null;
        }

        //
        // Constructors
        //

        private Curve(IPatternBuilder builder) : this(UniqueId.CreateFromPRNG(), builder)
        {
        }

        /// <summary>
        /// The one-argument constructor forwards here with a new pseudo-random id; this constructor
        /// sets the glyph default for both.
        /// </summary>
        private Curve(UniqueId id, IPatternBuilder builder) : base(id, builder)
        {
            // Defaults

            Glyph = GlyphType.DesignPathCurve;
        }
    }
}
