/*
 * Traces paths through a project's diffusive modulus field. Each path starts at a random cell
 * whose domain material is a casting material and steps along the field's gradient, and the paths
 * are drawn as wireframe lines in a plot. Update runs the steps in a fixed order: it captures the
 * field and the domain map, picks start cells, grows each trace's spline knot by knot, and samples
 * the splines into meshes that are merged into the plot mesh. The plot hangs under the workspace
 * gizmos for as long as the analysis lives.
 */
using System;
using System.Linq;

using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;

using Ixbera.Main.Data;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Analysis
{
    public sealed class FeedingPathAnalysis : PresentableEntity
	{
        public long Seed
		{
			get => SeedProperty.Value;

			set => SeedProperty.Value = value;
		}
        
		public ulong TraceCount
		{
			get => TraceCountProperty.Value;

			set => TraceCountProperty.Value = value;
		}

		public ulong SegmentCount
		{
			get => SegmentCountProperty.Value;

			set => SegmentCountProperty.Value = value;
		}

        public double SegmentLength
		{
			get => SegmentLengthProperty.Value;

			set => SegmentLengthProperty.Value = value;
		}



        /// <summary>
        /// Null when the plot property holds something other than a FeedingPathPlot.
        /// </summary>
        public FeedingPathPlot Plot => PlotProperty.Value as FeedingPathPlot;



        private ProjectData Project { get; }

        private System.Collections.Generic.IList<FeedingPathTrace> Traces { get; }

        private IDenseScalarField<double> ModulusField { get; set; }

        private IDenseDataField<UniqueId> DomainMap { get; set; }

        

        public IPropertyInteger SeedProperty { get; }

        public IPropertyNatural TraceCountProperty { get; }

        public IPropertyNatural SegmentCountProperty { get; }

        public IPropertyReal SegmentLengthProperty { get; }

        public ICommand UpdateCommand { get; }

        public IPropertyEntity PlotProperty { get; }



        /// <summary>
        /// The order matters: CreateTraces reads the two fields set just before it, CreateSegments
        /// extends the traces it made, and CreateMesh samples the finished splines.
        /// </summary>
        public void Update()
        {
            ModulusField = Project.Analysis.DiffusiveModulus;

            DomainMap = Project.Analysis.Domains;

            CreateTraces();            

            CreateSegments();

            CreateMesh();
        }



        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            // The plot stays attached to the workspace gizmos while the analysis exists; OnDestroy
            // detaches it before the base teardown.
            Plot.Parent = Project.Workspace.Gizmos;
        }
        
        protected override void OnDestroy()
        {
            Plot.Parent = null;

            base.OnDestroy();
        }



        private void CreateTraces()
        {
            Traces.Clear();

            // The coercion clamps Seed to 0..int.MaxValue, so the cast keeps its value, and the
            // same seed gives the same start cells for an unchanged field.
            var random = new System.Random((int)Seed);

            var domains = Project.Domains.Cast<IDomain>().ToList();
            var castingCellCount = 0ul;

            // Counts the cells whose domain has a casting material, so the loop below never asks
            // for more distinct start cells than exist. For example, TraceCount 100 with 40
            // casting cells yields 40 traces.
            for (var c = 0ul; c < (ulong)ModulusField.CellCount; ++c)
            {
                var domainIdC = DomainMap[c];

                if (domains.Where(domain => domain.Id == domainIdC).Select(domain => domain.Material).FirstOrDefault() is ICastingMaterial)
                    ++castingCellCount;
            }

            var traceCount = Math.Min(TraceCount, castingCellCount);
            
            for (var n = 0; n < (int)traceCount; ++n)
            {
                // Keeps drawing until a usable cell is found; the trace count is limited to the
                // number of casting cells in the field.
                while (Traces.Count <= n)
                {
                    var indexP0 = (ulong)random.Next(0, (int)ModulusField.CellCount);
                    var domainIdP0 = DomainMap[indexP0];

                    var isCasting = Project.Domains.Cast<IDomain>().Where(domain => domain.Id == domainIdP0).Select(domain => domain.Material).First() is ICastingMaterial;

                    // A cell is accepted only if it is casting and no existing trace starts there,
                    // which keeps the start cells distinct.
                    if (isCasting && Traces.Where(trace => trace.StartingCell == indexP0).Count() == 0)
                    {
                        var trace = new FeedingPathTrace(indexP0, ModulusField.CellToWorld(indexP0));

                        Traces.Add(trace);
                    }
                }
            }
        }

        private void CreateSegments()
        {
            // A gradient weaker than a thousandth of the field's value range ends a trace. For a
            // field from 0 to 5, that threshold is 0.005.
            var displacementNoiseFactor = (ModulusField.MaxValue - ModulusField.MinValue) / 1000d;
            
            foreach (var trace in Traces)
            {
                for (ulong i = 0; i < SegmentCount; ++i)
                {
                    // Reads the knot added in the previous iteration, so the first pass relies on
                    // the trace's spline already holding a knot at index 0.
                    var pi = (trace.Spline.KnotList[i] as ISplineKnotReal3).Value;

                    var gi = FindGradient(pi);

                    if (gi.Magnitude < displacementNoiseFactor)
                        break;

                    var ni = gi.Normalized;

                    // Steps uphill along the unit gradient by SegmentLength percent of the cell
                    // width in X. With 50 % and a cell size of 2, the step is 1.
                    var pj = pi + SegmentLength / 100d * ModulusField.CellSize.X * ni;

                    var knot = Application.Instance.DataProvider.CreateSplineKnotReal3();

                    // Knot parameters rise by one per segment, matching the integer parameters
                    // that SampleSpline reaches at every subdivision-th step.
                    knot.Parameter = i + 1d;

                    knot.Value = pj;
                    
                    trace.Spline.KnotList.Add(knot);
                }
            }
        }

        private void CreateMesh()
        {
            // Without a plot mesh nothing is sampled, even though traces and segments were already
            // rebuilt.
            if (Plot.Mesh == null)
                return;

            foreach (var trace in Traces)
            {
                SampleSpline(trace.Spline, trace.Mesh, 4u);
            }

            MeshHelper.Merge(Traces.Select(trace => trace.Mesh), Plot.Mesh);
        }



        /// <summary>
        /// Estimates the gradient per axis with the five-point central difference (f(x-2h) -
        /// 8f(x-h) + 8f(x+h) - f(x+2h)) / 12h, where h is the cell size on that axis. Each sample
        /// position is clamped into the field's world bounds, with the upper limit pulled in by a
        /// tenth of a cell, so samples near the border read edge values.
        /// </summary>
        private Real3 FindGradient(Real3 position)
        {
            var mf = ModulusField;
			var dx = mf.CellSize.X;
			var dy = mf.CellSize.Y;
			var dz = mf.CellSize.Z;

            var partialX =
                (mf[Function.Clamp(position - Real3.PositiveX1 * 2 * dx, mf.WorldBounds.Min, mf.WorldBounds.Max - mf.CellSize / 10)]) -
                (mf[Function.Clamp(position - Real3.PositiveX1 * 1 * dx, mf.WorldBounds.Min, mf.WorldBounds.Max - mf.CellSize / 10)] * 8d) +
                (mf[Function.Clamp(position + Real3.PositiveX1 * 1 * dx, mf.WorldBounds.Min, mf.WorldBounds.Max - mf.CellSize / 10)] * 8d) -
                (mf[Function.Clamp(position + Real3.PositiveX1 * 2 * dx, mf.WorldBounds.Min, mf.WorldBounds.Max - mf.CellSize / 10)]);

			var partialY =
                (mf[Function.Clamp(position - Real3.PositiveX2 * 2 * dy, mf.WorldBounds.Min, mf.WorldBounds.Max - mf.CellSize / 10)]) -
                (mf[Function.Clamp(position - Real3.PositiveX2 * 1 * dy, mf.WorldBounds.Min, mf.WorldBounds.Max - mf.CellSize / 10)] * 8d) +
                (mf[Function.Clamp(position + Real3.PositiveX2 * 1 * dy, mf.WorldBounds.Min, mf.WorldBounds.Max - mf.CellSize / 10)] * 8d) -
                (mf[Function.Clamp(position + Real3.PositiveX2 * 2 * dy, mf.WorldBounds.Min, mf.WorldBounds.Max - mf.CellSize / 10)]);

			var partialZ =
                (mf[Function.Clamp(position - Real3.PositiveX3 * 2 * dz, mf.WorldBounds.Min, mf.WorldBounds.Max - mf.CellSize / 10)]) -
                (mf[Function.Clamp(position - Real3.PositiveX3 * 1 * dz, mf.WorldBounds.Min, mf.WorldBounds.Max - mf.CellSize / 10)] * 8d) +
                (mf[Function.Clamp(position + Real3.PositiveX3 * 1 * dz, mf.WorldBounds.Min, mf.WorldBounds.Max - mf.CellSize / 10)] * 8d) -
                (mf[Function.Clamp(position + Real3.PositiveX3 * 2 * dz, mf.WorldBounds.Min, mf.WorldBounds.Max - mf.CellSize / 10)]);

            return new Real3(partialX / (1 * 12 * dx), partialY / (1 * 12 * dy), partialZ / (1 * 12 * dz));
        }

        private void SampleSpline(ISplineReal3 spline, IRenderMesh mesh, ulong subdivision)
        {
            // Each span between neighboring knots gets subdivision line segments. For 3 knots and
            // subdivision 4, that is 8 segments over parameters 0, 0.25, … 2, and 9 vertices.
            var stepCount = (subdivision * (ulong)(spline.Knots.Count() - 1));

            var vertexPositions = new Real3[stepCount + 1];
            var vertexNormals = new Real3[stepCount + 1];
            var lineIndices = new Natural2[stepCount];



            vertexPositions[0] = spline.Evaluate(0d);
            vertexNormals[0] = Real3.Zero;
            
            for (ulong n = 1u; n <= stepCount; ++n)
            {
                vertexPositions[n] = spline.Evaluate(n / (double)subdivision);
                vertexNormals[n] = Real3.Zero;

                lineIndices[n - 1] = new Natural2(n - 1, n);
            }

            // A spline with a single knot gives one vertex and no lines, and in that case the mesh
            // is left unchanged.
            if (vertexPositions.Length >= 2 && lineIndices.Length >= 1)
                mesh.SetWireframeData((ulong)vertexPositions.Length, (ulong)lineIndices.Length, vertexPositions, vertexNormals, lineIndices);
        }



        public FeedingPathAnalysis(ProjectData project) :
            base(UniqueId.CreateFromPRNG())
        {
            Project = project;

            Traces = new System.Collections.Generic.List<FeedingPathTrace>();

            // Coercion ranges: seed 0 to int.MaxValue, trace count 10 to 5000, segment count 10 to
            // 500, and segment length 0 to 100 percent in steps of 5.
            SeedProperty = new PropertyInteger()
            {
                Caption = nameof(Seed).Caption(),

                Coercion = n => Function.Clamp(n, 0, int.MaxValue),

                Value = 0L
            };

            AddFeature((IFeature)SeedProperty);

            TraceCountProperty = new PropertyNatural()
            {
                Caption = nameof(TraceCount).Caption(),

                Coercion = n => Function.Clamp(n, 10u, 5000u),

                Value = 100u
            };

            AddFeature((IFeature)TraceCountProperty);

            SegmentCountProperty = new PropertyNatural()
            {
                Caption = nameof(SegmentCount).Caption(),

                Coercion = n => Function.Clamp(n, 10u, 500u),

                Value = 20u
            };

            AddFeature((IFeature)SegmentCountProperty);

            SegmentLengthProperty = new PropertyReal()
            {
                Caption = nameof(SegmentLength).Caption(),

                Unit = "%",

                Precision = 0,

                Increment = x => x + 5d,

                Decrement = x => x - 5d,

                Coercion = x => Function.Clamp(x, 0d, 100d),

                Value = 50d
            };

            AddFeature((IFeature)SegmentLengthProperty);



            UpdateCommand = new Command()
            {
                Caption = nameof(Update).Caption(),

                Glyph = GlyphType.ItemUpdate,

                Action = Update
            };

            AddFeature((IFeature)UpdateCommand);



            PlotProperty = new PropertyEntity()
            {
                Caption = nameof(Plot).Caption(),

                Type = typeof(FeedingPathPlot),

                Value = new FeedingPathPlot()
            };

            AddFeature((IFeature)PlotProperty);
        }
    }
}
