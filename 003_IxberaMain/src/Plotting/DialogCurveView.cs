using System;
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Data;
using ICurve = Ixbera.Main.Data.ICurve;
using Ixbera.Main.Design;

namespace Ixbera.Main.Plotting {
    /// <summary>
    /// Dialog showing an overview of parameter curves.
    /// </summary>
    public sealed class DialogCurveView : Binding.Dialog {
        #region Members
        /// <summary>
        /// The curve view embedd in the dialog.
        /// </summary>
        public CurveView View { get; private set; }
        /// <summary>
        /// The list of curves to be displayed.
        /// </summary>
        public IEntityList CurveList { get; }
        #endregion

        #region Model
        /// <summary>
        /// The command triggering the dialogs closing.
        /// </summary>
        public ICommand CloseCommand { get; }
        /// <summary>
        /// Invokes the command.
        /// </summary>
        public void Close() {
            // The view is destroyed first, then dropped, so a second Close throws on the null
            // View.
            View.Destroy();
            View = null;

            // Each plot is detached from the view workspace and its axis bindings are cut before
            // it is destroyed, so no plot keeps the destroyed view reachable.
            for(var e = CurveList.Filter<CurvePlot>().GetEnumerator(); e.MoveNext();) {
                var plot = e.Current;
                plot.Parent = null;
                plot.HorizontalAxisProperty.Source = null;
                plot.VerticalAxisProperty.Source = null;
                plot.Destroy();
            }

            // Clearing after the loop leaves the list empty, so the filter above finds nothing if
            // it runs again.
            CurveList.Clear();
            base.Close();
        }
        #endregion

        #region Visuals
        /// <summary>
        /// The list that controls which plots are shown.
        /// </summary>
        public EntityListView CurveListView { get; }
        #endregion

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public DialogCurveView(
            IEnumerable<ICurve> curves,
            IEnumerable<BasicGizmo> gizmos = null
            ) : base() {
            Name = typeof(DialogCurveView).Name;

            // Curves are checked before any view or list is built, so a null argument leaves
            // nothing half made.
            if(curves == null) {
                throw new ArgumentNullException(nameof(curves));
            }
            CurveList = new EntityList();
            AddFeature(CurveListView = new EntityListView(CurveList) {
                Marking = false,
                Remover = null,
            }, -1);

            // Create contained curve view.
            View = new CurveView(gizmos,
                Application.Instance.UserInterface.Keyboard,
                Application.Instance.UserInterface.Mouse);

            // The view is initialized and centered before the plots are added, so the first
            // centering sees no curves.
            View.Initialize(new EntityList());
            View.CenterView();
            foreach(var curve in curves) {
                // Create plot entities for all curves.
                var plot = new CurvePlot(curve, CurveAxis.ParameterT, CurveAxis.ValueX);
                // Each plot gets its own empty dependency list, so plots share no entities.
                plot.Initialize(new EntityList());
                // Connect to parent workspace as root.
                plot.Parent = View.View.Workspace.Root;
                // Connect axis with view.
                plot.HorizontalAxisProperty.Source = View.HorizontalAxisProperty;
                // Both axis sources are bound to the view, so every plot follows the view's
                // horizontal and vertical ranges.
                plot.VerticalAxisProperty.Source = View.VerticalAxisProperty;
                // Add to list.
                CurveList.Add(plot);
            }

            // Create close command.
            AddFeature(CloseCommand = new Command() {
                Caption = "Close",
                Glyph = GlyphType.HeaderClose,
                Action = Close,
            });
        }
        /// <summary>
        /// Destructor.
        /// </summary>
        ~DialogCurveView() {
            // Logs finalization only; it releases nothing, since cleanup happens in Close.
            Log.Report($"{typeof(DialogCurveView)} finalized.");
        }
    }
}
