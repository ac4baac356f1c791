using System;
using System.Collections;
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Data;
using ISpline = Ixbera.Main.Data.ISpline;
using Ixbera.Main.Design;

namespace Ixbera.Main.Plotting {
    /// <summary>
    /// Dialog that edits a spline.
    /// </summary>
    public sealed class DialogSplineEditor : Binding.Dialog {
        #region Members
        /// <summary>
        /// The curve being edited in the plot.
        /// </summary>
        public ISpline Spline { get; private set; }
        /// <summary>
        /// The contained plot.
        /// </summary>
        public SplineEditor Editor { get; private set; }
        #endregion

        #region Model
        /// <summary>
        /// The command to close the dialog.
        /// </summary>
        public ICommand CloseCommand { get; }
        /// <summary>
        /// Invokes the command.
        /// </summary>
        public void Close() {
            // Destroy the editor before dropping it; the update routine then stops when Active
            // turns false.
            Editor.Destroy();
            Editor = null;
            Spline = null;
            base.Close();
        }
        #endregion

        /// <summary>
        /// This updates the visual representation of the spline as long as it is open.
        /// </summary>
        IEnumerator UpdatePlotMeshRoutine(ICoroutineExecution execution) {
            // Rebuilds the mesh on every frame while the dialog is active, so knot edits show at
            // once.
            while(Active) {
                // The null check allows frames where the editor has no plot yet.
                Editor.Plot?.UpdateMesh();
                yield return null;
            }
        }
        /// <summary>
        /// State contribution when the coroutine initially runs after opening.
        /// </summary>
        protected override void OnOpened() {
            base.OnOpened();

            Coroutine.Run(UpdatePlotMeshRoutine, nameof(UpdatePlotMeshRoutine));
        }
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public DialogSplineEditor(
            ISpline spline,
            IEnumerable<BasicGizmo> gizmos = null
            ) : base() {
            Name = typeof(DialogSplineEditor).Name;

            // A null spline fails before any plot or editor is created.
            Spline = spline ?? throw new ArgumentNullException(nameof(spline));
            // Create the plot representation for the curve.
            var plot = new SplinePlot(spline, CurveAxis.ParameterT, CurveAxis.ValueX);
            plot.Initialize(new EntityList());
            // Knots are shown so the editor has handles to drag.
            plot.ShowKnots = true;
            // Create editable plot.
            Editor = new SplineEditor(gizmos,
                Application.Instance.UserInterface.Keyboard,
                Application.Instance.UserInterface.Mouse);
            Editor.Initialize(new EntityList());

            // The plot is fully initialized before it is handed to the editor, and the view is
            // centered only after that, so centering uses the spline's extent.
            Editor.Plot = plot;
            Editor.View.CenterView();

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
        ~DialogSplineEditor() {
            Log.Report($"{typeof(DialogSplineEditor)} finalized.");
        }
    }
}
