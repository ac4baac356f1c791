using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main.Analysis;
using Math = Ixbera.Base.Math;

namespace Ixbera.Main.Plotting {
    /// <summary>
    /// Dialog showing an overview of response curves.
    /// </summary>
    public sealed class DialogProtocolCurves : Binding.Dialog {
        #region Members
        /// <summary>
        /// The curve view embedd in the dialog.
        /// </summary>
        public CurveView View { get; private set; }
        /// <summary>
        /// The presently selected protocol.
        /// </summary>
        public ISimulationLog CurrentProtocol { get; private set; }
        /// <summary>
        /// The list of protocols to choose from.
        /// </summary>
        public IEntityList ProtocolList { get; }
        #endregion

        #region Model
        /// <summary>
        /// The command triggering closing the dialog.
        /// </summary>
        public ICommand CloseCommand { get; }
        /// <summary>
        /// Invokes the command.
        /// </summary>
        public void Close() {
            // The view is dropped after being destroyed; the update routine checks View.Plot and
            // would throw on a null View if it runs again before Active turns false.
            View.Destroy();
            View = null;

            ProtocolList.Clear();
            base.Close();
        }

        /// <summary>
        /// The command doing the export.
        /// </summary>
        public ICommand ExportTableCommand { get; }
        /// <summary>
        /// Invokes the command.
        /// </summary>
        public void ExportTable() {
            if(CurrentProtocol == null) {
                return;
            }
            var filepath = Application.Instance.UserInterface.ShowSaveFileDialog("Export Table", "CSV Files|*.csv", CurrentProtocol.Name + ".csv");
            // An empty or null path means the user cancelled the dialog.
            if(string.IsNullOrEmpty(filepath)) {
                return;
            }
            // One row per knot with the parameter last, the column order the spline import reads.
            var curve = CurrentProtocol.Curve;
            var lines = new List<string> { $"{curve.ValueName} ({curve.ValueUnit}),{curve.ParameterName} ({curve.ParameterUnit})" };
            lock(CurrentProtocol) {
                foreach(var knot in curve.Knots) {
                    lines.Add(FormattableString.Invariant($"{knot.Value},{knot.Parameter}"));
                }
            }
            System.IO.File.WriteAllLines(filepath, lines);
        }

        /// <summary>
        /// The command creating an image.
        /// </summary>
        public ICommand CreateImageCommand { get; }
        /// <summary>
        /// Invokes the command.
        /// </summary>
        public void CreateImage() {
            // Needs a selected protocol: CurrentProtocol stays null until a list entry is pushed,
            // so nothing is taken before any selection.
            if(CurrentProtocol == null) {
                return;
            }
            View.View.TakeScreenshot(CurrentProtocol.Curve.ValueName, false);
        }

        /// <summary>
        /// Adjusts the view to the final data.
        /// </summary>
        public void CenterView() {
            // With no plot shown the view falls back to a unit square, 0 to 1 on both axes.
            if(View.Plot == null) {
                // Fix to trivial range.
                View.HorizontalRangeMin = 0;
                View.HorizontalRangeMax = 1;
                View.VerticalRangeMin = 0;
                View.VerticalRangeMax = 1;
            } else {
                // Translate to bounds with some margin.
                var bounds = View.Plot.Mesh?.Bounds ?? Math.AlignedBox.Empty;
                // The protocol is locked while its curve is read, because the simulation may still
                // be writing it.
                lock(CurrentProtocol) {
                    // Shows a trailing window of the last 110 parameter units plus 10 ahead; with
                    // ParameterMax 500 the range is 390 to 510.
                    View.HorizontalRangeMin = CurrentProtocol.Curve.ParameterMax - 110;
                    View.HorizontalRangeMax = CurrentProtocol.Curve.ParameterMax + 10;
                    // The margin is 10 percent of the height, but at least 0.001 so a flat curve
                    // still gets a range; a height of 4 gives 0.4 above and below.
                    View.VerticalRangeMin = bounds.Min.Y - Math.Function.Max(bounds.Size.Y * 0.1, 0.001);
                    View.VerticalRangeMax = bounds.Max.Y + Math.Function.Max(bounds.Size.Y * 0.1, 0.001);

                }
            }
        }

        /// <summary>
        /// Swaps the current display to the given protocol.
        /// </summary>
        void SwapPlots(ISimulationLog protocol) {
            // Destroy existing plot.
            var plot = View.Plot;
            // The old plot leaves the view before it is destroyed, so the view never holds a
            // destroyed plot.
            if(plot != null) {
                View.Plot = null;
                plot.Destroy();
                CurrentProtocol = null;
            }
            // Create new plot.
            CurrentProtocol = protocol;
            // A null protocol, for example an entry that is not an ISimulationLog, throws here.
            var newPlot = new CurvePlot(protocol.Curve, CurveAxis.ParameterT, CurveAxis.ValueX);
            // Mesh creation reads the curve, so it runs under the same lock the writer of the
            // protocol uses.
            lock(CurrentProtocol) {
                newPlot.Initialize(new EntityList());
            }
            View.Plot = newPlot;
            // Center to new plot.
            View.CenterView();
        }

        /// <summary>
        /// This updates the visual representation of the protocol as long as it is open.
        /// </summary>
        IEnumerator UpdatePlotMeshRoutine(ICoroutineExecution execution) {
            // Runs once a second while the dialog is active and only rebuilds when the plot
            // reports a change.
            while(Active) {
                if(View.Plot != null && View.Plot.Modified) {
                    // Lock plot while updating.
                    lock(CurrentProtocol) {
                        View.Plot.UpdateMesh();
                        View.CenterView();
                    }
                }
                yield return Coroutine.Wait(1000);
            }
        }
        #endregion

        #region Visuals
        /// <summary>
        /// This list selects the protocol whose curve is displayed.
        /// </summary>
        public EntityListView ProtocolListView { get; }
        #endregion

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public DialogProtocolCurves(
            IEnumerable<ISimulationLog> protocols
        ) : base() {
            Name = typeof(DialogProtocolCurves).Name;

            // The check comes before the list is filled, so a null argument fails before any UI is
            // built.
            if(protocols == null) {
                throw new ArgumentNullException(nameof(protocols));
            }
            ProtocolList = new EntityList();
            // Create protocol list.
            foreach(var p in protocols) {
                ProtocolList.Add(p);
            }
            // Marking and removal are turned off; pushing an entry is the only way to pick the
            // shown protocol.
            AddFeature(ProtocolListView = new EntityListView(ProtocolList) {
                Marking = false,
                Remover = null,
                Push = (e) => SwapPlots(e as ISimulationLog),
            }, -1);

            // Create contained curve view.
            View = new CurveView(null,
                Application.Instance.UserInterface.Keyboard,
                Application.Instance.UserInterface.Mouse);

            View.Initialize(new EntityList());

            // Create export table command.
            AddFeature(ExportTableCommand = new Command() {
                Caption = "ExportTable",
                Glyph = GlyphType.CurveExport,
                Action = ExportTable,
            });

            // Create export plot command.
            AddFeature(CreateImageCommand = new Command() {
                Caption = "CreateImage",
                Glyph = GlyphType.ViewScreenshot,
                Action = CreateImage,
            });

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
        ~DialogProtocolCurves() {
            Log.Report($"{typeof(DialogProtocolCurves)} finalized.");
        }
        /// <summary>
        /// State contribution when the coroutine initially runs after opening.
        /// </summary>
        protected override void OnOpened() {
            base.OnOpened();

            // Starts the refresh once the dialog is open, so the first tick already sees Active as
            // true.
            Coroutine.Run(UpdatePlotMeshRoutine, nameof(UpdatePlotMeshRoutine));
        }
    }
}
