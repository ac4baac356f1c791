/*
 * Plots a spline as a curve and keeps one knot gizmo per spline knot, shown or hidden by
 * ShowKnots. Gizmos are created on initialize, and the spline's Modified and knot-list events are
 * subscribed at the same time. On destroy the events are unsubscribed and the gizmos released.
 * Each gizmo's axis properties are bound to the plot's own, so axis changes reach every knot.
 * Spline event handlers run only when DataEvents is synchronous; otherwise they re-queue
 * themselves with the same arguments.
 */
#region Using Directives

using System.Collections.ObjectModel;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Data;

#endregion Using Directives

namespace Ixbera.Main.Plotting
{
    public class SplinePlot : CurvePlot
    {
        /// <summary>
        /// Cast of the base curve, which is the ISpline passed to the constructor.
        /// </summary>
        public ISpline Spline { get => Curve as ISpline; }



        public bool ShowKnots { get => ShowKnotsProperty.Boolean; set => ShowKnotsProperty.Boolean = value; }

        public ObservableCollection<SplineKnotGizmo> KnotGizmos { get; }

        public IPropertyLogical ShowKnotsProperty { get; }

        /// <summary>
        /// Gizmos are created before the event subscriptions, so no knot change can arrive while
        /// the collection is being filled.
        /// </summary>
        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);
            this.CreateKnots();
            this.ShowKnotsProperty.ValueChanged += this.HandleShowKnotsChanged;
            this.Spline.Modified += this.HandleSplineModified;
            this.Spline.KnotList.ItemsChanged += this.HandleSplineKnotsChanged;
        }

        protected override void OnDestroy()
        {
            this.ShowKnotsProperty.ValueChanged -= this.HandleShowKnotsChanged;
            this.Spline.Modified -= this.HandleSplineModified;
            this.Spline.KnotList.ItemsChanged -= this.HandleSplineKnotsChanged;
            this.ClearKnots();
            base.OnDestroy();
        }

        /// <summary>
        /// Per gizmo: add it, parent it to the plot, initialize it, set its visibility from
        /// ShowKnots, and bind its axis properties to the plot's.
        /// </summary>
        private void CreateKnots()
        {
            foreach (var knot in this.Spline.Knots)
            {
                var gizmo = new SplineKnotGizmo(knot, this.HorizontalAxis, this.VerticalAxis, this.Tint);
                this.KnotGizmos.Add(gizmo);
                gizmo.Parent = this;
                gizmo.Initialize(new EntityList());
                gizmo.Hidden = !this.ShowKnots;
                // Bindings.
                gizmo.HorizontalAxisProperty.Source = this.HorizontalAxisProperty;
                gizmo.VerticalAxisProperty.Source = this.VerticalAxisProperty;
            }
        }

        private void ClearKnots()
        {
            foreach (var gizmo in this.KnotGizmos)
            {
                // Bindings.
                gizmo.HorizontalAxisProperty.Source = null;
                gizmo.VerticalAxisProperty.Source = null;
                // Hierarchy.
                gizmo.Parent = null;
                // Lifetime.
                gizmo.Destroy();
            }
            this.KnotGizmos.Clear();
        }

        /// <summary>
        /// Marks this plot as modified.
        /// </summary>
        private void HandleSplineModified(object sender, SplineModifiedArgs e)
        {
            if (Application.Instance.DataEvents.Synchronous)
            {
                this.Modified = true;
            }
            else
            {
                // Re-queued with the original sender and arguments, to run again through this same
                // handler.
                Application.Instance.DataEvents.Defer<SplineModifiedArgs>(this.HandleSplineModified, sender, e);
            }
        }

        private void HandleSplineKnotsChanged(object sender, ListItemsChangedArgs e)
        {
            if (Application.Instance.DataEvents.Synchronous)
            {
                // Only Insert and Remove are handled; any other action leaves the gizmos
                // unchanged.
                if (e.Action == ListItemsChangedAction.Insert)
                {
                    if (e.Item is ISplineKnot splineKnot)
                    {
                        var gizmo = new SplineKnotGizmo(splineKnot, this.HorizontalAxis, this.VerticalAxis, this.Tint);
                        // The new gizmo is appended to the end, whatever position the knot took in
                        // the spline's list.
                        this.KnotGizmos.Add(gizmo);
                        gizmo.Parent = this;
                        gizmo.Initialize(new EntityList());
                        gizmo.Hidden = !this.ShowKnots;
                        // Bindings.
                        gizmo.HorizontalAxisProperty.Source = this.HorizontalAxisProperty;
                        gizmo.VerticalAxisProperty.Source = this.VerticalAxisProperty;
                    }
                }
                else if (e.Action == ListItemsChangedAction.Remove)
                {
                    if (e.Item is ISplineKnot splineKnot)
                    {
                        // First throws InvalidOperationException if no gizmo holds this knot.
                        var gizmo = this.KnotGizmos.First(item => item.Knot == splineKnot);
                        this.KnotGizmos.Remove(gizmo);
                        // Hierarchy.
                        gizmo.Parent = null;
                        // Lifetime.
                        gizmo.Destroy();
                        // Bindings.
                        gizmo.HorizontalAxisProperty.Source = null;
                        gizmo.VerticalAxisProperty.Source = null;
                    }
                }
            }
            else
            {
                Application.Instance.DataEvents.Defer<ListItemsChangedArgs>(this.HandleSplineKnotsChanged, sender, e);
            }
        }

        /// <summary>
        /// Applies the new flag to every existing gizmo; gizmos created later read ShowKnots
        /// themselves.
        /// </summary>
        private void HandleShowKnotsChanged(object sender, ValueChangedArgs<Logical> e)
        {
            foreach (var gizmo in this.KnotGizmos)
            {
                gizmo.Hidden = !this.ShowKnots;
            }
        }

        public SplinePlot(ISpline spline, CurveAxis horizontalAxis = CurveAxis.ParameterT, CurveAxis verticalAxis = CurveAxis.ValueX) : base(spline, horizontalAxis, verticalAxis)
        {
            // Knots start hidden because ShowKnots defaults to false.
            this.KnotGizmos = new ObservableCollection<SplineKnotGizmo>();
            var showKnotsProperty = new PropertyLogical()
            {
                Caption = Format.Caption("ShowKnots"),
                Boolean = false,
            };
            this.AddFeature(showKnotsProperty, -1);
            this.ShowKnotsProperty = showKnotsProperty;
        }
    }
}
