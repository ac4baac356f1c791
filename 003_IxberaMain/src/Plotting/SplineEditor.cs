using System;
using System.Collections.Generic;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Data;
using Ixbera.Main.Input;
using Ixbera.Main.Design;

namespace Ixbera.Main.Plotting
{
    /// <summary>
    /// Spline editor.
    /// </summary>
    /// <seealso cref="Ixbera.Base.Binding.Entity" />
    public class SplineEditor : Entity
    {
        /// <summary>
        /// Gets the view.
        /// </summary>
        /// <value>The view.</value>
        public CurveView View { get; }

        /// <summary>
        /// Gets the action.
        /// </summary>
        /// <value>The action.</value>
        public ActionKnotBasics Action { get; }

        /// <summary>
        /// Gets the plot.
        /// </summary>
        /// <value>The plot.</value>
        public SplinePlot Plot { get => PlotProperty.Value as SplinePlot; set => PlotProperty.Value = value; }

        /// <summary>
        /// Gets the plot property.
        /// </summary>
        /// <value>The plot property.</value>
        public IPropertyEntity PlotProperty { get; }

        /// <summary>
        /// Gets the insert knot command.
        /// </summary>
        /// <value>The insert knot command.</value>
        public ICommand InsertKnotCommand { get; }
        /// <summary>
        /// Gets the remove knots command.
        /// </summary>
        /// <value>The remove knots command.</value>
        public ICommand RemoveKnotsCommand { get; }
        /// <summary>
        /// Gets the sort knots ascending command.
        /// </summary>
        /// <value>The sort knots ascending command.</value>
        public ICommand SortKnotsAscendingCommand { get; }
        /// <summary>
        /// Gets the sort knots descending command.
        /// </summary>
        /// <value>The sort knots descending command.</value>
        public ICommand SortKnotsDescendingCommand { get; }
        /// <summary>
        /// Gets the mark all knots command.
        /// </summary>
        /// <value>The mark all knots command.</value>
        public ICommand MarkAllKnotsCommand { get; }
        /// <summary>
        /// Gets the unmark all knots command.
        /// </summary>
        /// <value>The unmark all knots command.</value>
        public ICommand UnmarkAllKnotsCommand { get; }

        /// <summary>
        /// Inserts the knot.
        /// </summary>
        public void InsertKnot()
        {
            ISplineKnot knot;
            // The knot kind must match the spline's dimension. The checks run in this order and
            // the first matching interface wins. Any other spline type throws. Plot must be set,
            // or this dereference fails.
            if (Plot.Spline is ISplineReal)
                knot = Application.Instance.DataProvider.CreateSplineKnotReal();
            else if (Plot.Spline is ISplineReal2)
                knot = Application.Instance.DataProvider.CreateSplineKnotReal2();
            else if (Plot.Spline is ISplineReal3)
                knot = Application.Instance.DataProvider.CreateSplineKnotReal3();
            else if (Plot.Spline is ISplineReal4)
                knot = Application.Instance.DataProvider.CreateSplineKnotReal4();
            else
                throw new Exception();

            // The new knot always goes at the end of the list, whatever its parameter. Use the
            // sort commands to reorder.
            Plot.Spline.KnotList.Add(knot);
        }

        /// <summary>
        /// Removes the knots.
        /// </summary>
        public void RemoveKnots()
        {
            // The selected knots are first copied into a separate list, so removing from KnotList
            // cannot change the sequence being iterated. With nothing selected, no knot is
            // removed.
            foreach (var knot in new List<ISplineKnot>(Plot.KnotGizmos.Where(knotGizmo => knotGizmo.Selected).Select(knotGizmo => knotGizmo.Knot)))
                Plot.Spline.KnotList.Remove(Plot.Spline.KnotList.Find(knot));
        }

        /// <summary>
        /// Sorts the knots ascending.
        /// </summary>
        public void SortKnotsAscending()
        {
            // Knots are cloned before the list is cleared, so the rebuilt list holds new knot
            // objects and never the ones just removed. OrderBy is a stable sort, so knots with
            // equal Parameter keep their current relative order.
            var sortedKnots = new List<ISplineKnot>(Plot.Spline.Knots.Cast<ISplineKnot>().OrderBy(knot => knot.Parameter).Select(knot => knot.Clone()));
            // This runs only after sortedKnots has been fully built into a List; clearing earlier
            // would leave the lazy query with nothing to enumerate.
            Plot.Spline.KnotList.Clear();
            sortedKnots.ForEach(k => Plot.Spline.KnotList.Add(k));
        }

        /// <summary>
        /// Sorts the knots descending.
        /// </summary>
        public void SortKnotsDescending()
        {
            // This mirrors SortKnotsAscending with the order reversed. OrderByDescending is also
            // stable, so ties keep their current order and are not reversed.
            var sortedKnots = new List<ISplineKnot>(Plot.Spline.Knots.Cast<ISplineKnot>().OrderByDescending(knot => knot.Parameter).Select(knot => knot.Clone()));
            Plot.Spline.KnotList.Clear();
            sortedKnots.ForEach(k => Plot.Spline.KnotList.Add(k));
        }

        /// <summary>
        /// Marks all knots.
        /// </summary>
        public void MarkAllKnots()
        {
            // This only changes gizmo selection; the spline's knots are left as they are.
            foreach (SplineKnotGizmo gizmo in Plot.KnotGizmos)
                gizmo.Selected = true;
        }
        /// <summary>
        /// Unmarks all knots.
        /// </summary>
        public void UnmarkAllKnots()
        {
            foreach (SplineKnotGizmo gizmo in Plot.KnotGizmos)
                gizmo.Selected = false;
        }

        /// <summary>
        /// Initializes the specified dependencies.
        /// </summary>
        /// <param name="dependencies">The dependencies.</param>
        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            // The base entity is set up first, then the view and the action, and only then is the
            // action made current on the view's workspace.
            base.OnInitialize(dependencies);
            View.Initialize(new EntityList());
            Action.Initialize(new EntityList());
            // The view's plot property takes its value from this editor's PlotProperty, so
            // assigning Plot here also changes what the view shows.
            View.Workspace.CurrentAction = Action;
            View.PlotProperty.Source = PlotProperty;
        }
        /// <summary>
        /// Called when [destroy].
        /// </summary>
        protected override void OnDestroy()
        {
            // The view was created and initialized by this editor, so it is destroyed here before
            // the base teardown.
            View.Destroy();
            base.OnDestroy();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SplineEditor"/> class.
        /// </summary>
        /// <param name="gizmos">The gizmos.</param>
        /// <param name="keyboard">The keyboard.</param>
        /// <param name="mouse">The mouse.</param>
        public SplineEditor(IEnumerable<BasicGizmo> gizmos, IKeyboardAdapter keyboard, IMouseAdapter mouse) : base(UniqueId.CreateFromPRNG())
        {
            // The view is built first because the action needs View.Workspace.
            View = new CurveView(gizmos, keyboard, mouse);
            Action = new ActionKnotBasics(this, View.Workspace, keyboard, mouse);

            // Each feature is stored in its property and also registered through AddFeature. Later
            // features follow the same pattern.
            var mainFeature = new PropertyEntity { Caption = Format.Caption("Plot") };
            PlotProperty = mainFeature;
            AddFeature(mainFeature);

            var insertKnotCommand = new Command { Caption = Format.Caption("InsertKnot"), Glyph = GlyphType.ItemAdd, Action = new CommandAction(InsertKnot) };
            InsertKnotCommand = insertKnotCommand;
            AddFeature(insertKnotCommand);

            var removeKnotsCommand = new Command { Caption = Format.Caption("RemoveKnots"), Glyph = GlyphType.ItemRemove, Action = new CommandAction(RemoveKnots) };
            RemoveKnotsCommand = removeKnotsCommand;
            AddFeature(removeKnotsCommand);

            var sortKnotsAscendingCommand = new Command { Caption = Format.Caption("SortKnotsAscending"), Glyph = GlyphType.ItemSortAscending, Action = new CommandAction(SortKnotsAscending) };
            SortKnotsAscendingCommand = sortKnotsAscendingCommand;
            AddFeature(sortKnotsAscendingCommand);

            var sortKnotsDescendingCommand = new Command { Caption = Format.Caption("SortKnotsDescending"), Glyph = GlyphType.ItemSortDescending, Action = new CommandAction(SortKnotsDescending) };
            SortKnotsDescendingCommand = sortKnotsDescendingCommand;
            AddFeature(sortKnotsDescendingCommand);

            var markAllKnotsCommand = new Command { Caption = Format.Caption("MarkAllKnots"), Glyph = GlyphType.ItemMarkAll, Action = new CommandAction(MarkAllKnots) };
            MarkAllKnotsCommand = markAllKnotsCommand;
            AddFeature(markAllKnotsCommand);

            var unmarkAllKnotsCommand = new Command { Caption = Format.Caption("UnmarkAllKnots"), Glyph = GlyphType.ItemMarkNone, Action = new CommandAction(UnmarkAllKnots) };
            UnmarkAllKnotsCommand = unmarkAllKnotsCommand;
            AddFeature(unmarkAllKnotsCommand);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="SplineEditor"/> class.
        /// </summary>
        ~SplineEditor() => Log.Report(string.Format("{0} finalized.", typeof(SplineEditor)));
    }
}
