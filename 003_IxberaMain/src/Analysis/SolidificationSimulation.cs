namespace Ixbera.Main.Analysis
{
	using Base;
	using Application = Ixbera.Main.Application;
	using Base.Async;
	using Base.Binding;
	using Base.Math;
	using Base.Text;
	using Main.Data;
	using Main.Engine;
	using Main.Binding;
	using MathNet.Numerics.LinearAlgebra;
	using MathNet.Numerics.LinearAlgebra.Double;
	using MathNet.Numerics.LinearAlgebra.Double.Solvers;
	using MathNet.Numerics.LinearAlgebra.Solvers;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Runs a 3D transient heat-conduction simulation on the discretization grid and stores, per
	/// casting node, a modulus derived from the time at which it cools below Ts. Temperatures are
	/// non-dimensional: casting starts at 1, sand at 0, solidification begins at 0.5.
	/// </summary>
	public sealed class SolidificationSimulation : PresentableEntity
	{
		/// <summary>Discretization to work on.</summary>
		private IWorkspaceDiscretization Data { get; }
		/// <summary>Background task used when simulating.</summary>
		private ITask Task { get; set; }
		/// <summary>Coefficient matrix for the solidification simulation.</summary>
		private Matrix<double> A { get; set; }
		/// <summary>Constant terms for the solidification simulation.</summary>
		private DenseVector B { get; set; }
		/// <summary>Solidification times for the solidification simulation.</summary>
		private DenseVector M { get; set; }
		/// <summary>Current temperatures for the solidification simulation.</summary>
		private DenseVector Uc { get; set; }
		/// <summary>Previous temperatures for the solidification simulation.</summary>
		private DenseVector Up { get; set; }

		/// <summary>Thermal diffusivity of the material.</summary>
		private double Alpha { get; set; }
		/// <summary>Step size along the space axies.</summary>
		private double Dx { get; set; }
		/// <summary>Step size along the time axis.</summary>
		private double Dt { get; set; }
		/// <summary>Non-dimensional numerical diffusion coefficient.</summary>
		private double F { get; set; }
		/// <summary>Solidification start temperature.</summary>
		private double Ts { get; set; }
		/// <summary>Casting start temperature.</summary>
		private double Tc { get; set; }
		/// <summary>Molding sand temperature.</summary>
		private double Tm { get; set; }
		/// <summary>Boundary condition temperature.</summary>
		private double Tb { get; set; }
		/// <summary>Simulation time.</summary>
		private double Time { get; set; }
		/// <summary>Material constant.</summary>
		private double K { get; set; }
		/// <summary>Material constant.</summary>
		private double N { get; set; }

		/// <summary>Iterator for the linear equations solver.</summary>
		private Iterator<double> It { get; set; }
		/// <summary>Preconditioner for the linear equations solver.</summary>
		private DiagonalPreconditioner P { get; set; }
		/// <summary>Biconjugate gradient stabilized sparse linear equations solver.</summary>
		private GpBiCg S { get; set; }

		/// <summary>List of nodes that require to compute the solidification time.</summary>
		private List<int> Casting { get; set; }
		/// <summary>Counter of nodes that require to compute the solidification time.</summary>
		private int Counter { get; set; }
		/// <summary>True if the simulation has finished, false otherwise.</summary>
		private bool Done { get; set; }

		/// <summary>Execute the solidification simulation on a coroutine task.</summary>
		public CoroutineTask Begin(ICoroutineClock clock = null)
		{
			// Start may refuse to run or may reuse a running task; the coroutine then just ends at
			// once if no task is executing.
			this.Start();
			return new CoroutineTask(WaitCoroutine, nameof(WaitCoroutine), clock ?? Application.Instance.UserInterface.DefaultClock);
		}

		/// <summary>Execute the solidification simulation on a background thread (ComputeModulusField).</summary>
		public void Start()
		{
			if(!this.Data.Initialized)
			{
				var dlg = new DialogFailure("This operation requires a valid discretization.");
				dlg.Open();
				return;
			}
			// Only one background run is allowed; a second Start while Task has not terminated
			// does nothing, and a terminated Task is replaced by a new run.
			if(this.Task == null || this.Task.Status == TaskStatus.Terminated)
			{
				this.Task = new ParallelTask(Format.Caption("ComputeModulusField"), ComputeModulusField);
				this.Task.Execute();
				var bary = new DialogTask(this.Task);
				bary.Open();
			}
		}

		/// <summary>Simulate modulus field using a coroutine.</summary>
		private System.Collections.IEnumerator WaitCoroutine(ICoroutineExecution execution)
		{
			// Polls once per clock tick until the background task leaves the Executing state.
			while(this.Task?.Status == TaskStatus.Executing)
			{
				yield return null;
			}
		}

		/// <summary>Execute the solidification simulation.</summary>
		private void ComputeModulusField(IParallelExecution execution)
		{
			// Order matters: the matrix uses F from initialization, and the initial condition
			// needs the vectors allocated there.
			InitializeSimulation(execution, 0.01);
			AssembleCoefficientMatrix(execution, 0.05);
			CreateInitialCondition(execution, 0.02);

			// Each step is Crank-Nicolson: build the right-hand side from Up, solve A*Uc = B, then
			// record crossings and copy Uc into Up.
			while(!this.Done)
			{
				UpdateConstantTerms();
				SolveEquationSystem();
				UpdateSolidificationTime();

				// Cubing the solidified fraction makes progress advance slowly at first; for
				// example half the nodes done gives 0.125, reported as 0.08 + 0.1125 = 0.1925.
				var progress = Function.Pow((double)this.Counter / this.Casting.Count, 3.0);
				execution.Progress = 0.08 + (progress * 0.9);
			}

			CopyOutputData(execution, 0.01);
			FilterOutputData(execution, 0.01);
			FreeMemory();
		}

		/// <summary>Initializes a solidification simulation.</summary>
		/// <param name="execution">Task execution interface.</param>
		/// <param name="share">Execution progress increment.</param>
		public void InitializeSimulation(IParallelExecution execution, double share)
		{
			Log.Report(Format.Caption(nameof(InitializeSimulation)));

			var layout = this.Data.BaseLayout;
			var nodes = (int)layout.CellCount;
			this.B = new DenseVector(nodes);
			this.M = new DenseVector(nodes);
			this.Uc = new DenseVector(nodes);
			this.Up = new DenseVector(nodes);
			this.Casting = new List<int>();
			this.Counter = 0;
			this.Done = false;

			this.Alpha = 1.0;
			this.Dx = layout.Spacing;
			// With Alpha = 1 this makes F = 0.25; for spacing 2 the time step is 4 / 4 = 1.
			this.Dt = (this.Dx * this.Dx) / (4.0 * this.Alpha);
			this.F = (this.Alpha * this.Dt) / (this.Dx * this.Dx);
			this.Ts = 0.5;
			this.Tc = 1.0;
			this.Tm = 0.0;
			this.Tb = 0.0;
			this.Time = 0.0;
			this.K = 1.8864;
			this.N = 2.0;

			this.It = new Iterator<double>();
			this.P = new DiagonalPreconditioner();
			this.S = new GpBiCg();

			execution.Progress += share;
		}

		/// <summary>Assembles the coefficient matrix for solidification simulation.</summary>
		/// <param name="execution">Task execution interface.</param>
		/// <param name="share">Execution progress increment.</param>
		public void AssembleCoefficientMatrix(IParallelExecution execution, double share)
		{
			Log.Report(Format.Caption(nameof(AssembleCoefficientMatrix)));

			var layout = this.Data.BaseLayout;
			var resolution = layout.Resolution;
			var range = layout.Range;
			var progress = execution.Progress;
			var nodes = (int)layout.CellCount;
			// Integer division gives 0 for fewer than 10 nodes, which makes the modulo below throw
			// DivideByZeroException.
			var step = nodes / 10; // 10 updates during iteration, values should be updated rapidly but not calling event in the last time
			var size = nodes;
			// Each row holds at most 7 entries (centre plus six neighbours), so this bounds the
			// compressed sparse row arrays; boundary rows use only one.
			var entries = size * 7;
			var a_data = new double[entries];
			var a_rows = new int[size + 1];
			var a_columns = new int[entries];
			var a_count = 0;

			// k1 varies fastest so that rows are visited in increasing flattened index, as the
			// compressed sparse row layout requires row starts to be ascending.
			for(var k3 = 0UL; k3 < range.Max.N3; ++k3)
			{
				for(var k2 = 0UL; k2 < range.Max.N2; ++k2)
				{
					for(var k1 = 0UL; k1 < range.Max.N1; ++k1)
					{
						var p0 = (int)ToIndex(resolution, k1, k2, k3);
						// Boundary rows are identity rows, so the solved value equals B, which is
						// set to Tb there (a fixed-temperature Dirichlet condition).
						if(IsBoundary(resolution, k1, k2, k3)) // p0 - D1 - D2 - D3 - U3 - U2 - U1
						{
							a_data[a_count] = 1.0;
							a_columns[a_count] = p0;
							a_rows[p0] = a_count;
							a_count++;
						}
						else
						{
							var p1 = (int)ToIndex(resolution, k1 - 1UL, k2, k3);
							var p2 = (int)ToIndex(resolution, k1 + 1UL, k2, k3);
							var p3 = (int)ToIndex(resolution, k1, k2 - 1UL, k3);
							var p4 = (int)ToIndex(resolution, k1, k2 + 1UL, k3);
							var p5 = (int)ToIndex(resolution, k1, k2, k3 - 1UL);
							var p6 = (int)ToIndex(resolution, k1, k2, k3 + 1UL);

							a_columns[a_count] = p0;
							// Implicit half of Crank-Nicolson: diagonal 1 + 6*(F/2), each
							// neighbour -F/2. With F = 0.25 this is 1.75 and -0.125, so the matrix
							// is diagonally dominant.
							a_data[a_count] = 1.0 + (3.0 * this.F);
							a_columns[a_count + 1] = p1;
							a_data[a_count + 1] = -this.F / 2.0;
							a_columns[a_count + 2] = p2;
							a_data[a_count + 2] = -this.F / 2.0;
							a_columns[a_count + 3] = p3;
							a_data[a_count + 3] = -this.F / 2.0;
							a_columns[a_count + 4] = p4;
							a_data[a_count + 4] = -this.F / 2.0;
							a_columns[a_count + 5] = p5;
							a_data[a_count + 5] = -this.F / 2.0;
							a_columns[a_count + 6] = p6;
							a_data[a_count + 6] = -this.F / 2.0;
							a_rows[p0] = a_count;
							a_count = a_count + 7;
						}
						if(p0 % step == 0)
						{
							var p = (double)(p0 + 1) / nodes;
							execution.Progress = progress + p * share;
						}
					}
				}
			}
			// Closing entry of the row pointer array: total stored nonzeros.
			a_rows[size] = a_count;

			this.A = Matrix<double>.Build.SparseFromCompressedSparseRowFormat(size, size, a_count, a_rows, a_columns, a_data);
		}

		/// <summary>Auxiliary method to enumerate all components of the assembled sparse matrix.</summary>
		/// <param name="execution">Task execution interface.</param>
		/// <param name="share">Execution progress increment.</param>
		private IEnumerable<Tuple<int, int, double>> EnumerateEntries(IParallelExecution execution, double share)
		{
			var layout = this.Data.BaseLayout;
			var resolution = layout.Resolution;
			var range = layout.Range;
			var nodes = (int)layout.CellCount;
			var step = nodes / 10; // 10 updates during iteration, values should be updated rapidly but not calling event in the last time
			var progress = execution.Progress;

			for(var k3 = 0UL; k3 < range.Max.N3; ++k3)
				for(var k2 = 0UL; k2 < range.Max.N2; ++k2)
					for(var k1 = 0UL; k1 < range.Max.N1; ++k1)
					{
						// Yields the same entries as AssembleCoefficientMatrix in row order, as
						// (row, column, value) tuples.
						var p0 = (int)ToIndex(resolution, k1, k2, k3);
						if(IsBoundary(resolution, k1, k2, k3)) // p0 - D1 - D2 - D3 - U3 - U2 - U1
						{
							yield return new Tuple<int, int, double>(p0, p0, 1.0);
						}
						else
						{
							var p1 = (int)ToIndex(resolution, k1 - 1UL, k2, k3);
							var p2 = (int)ToIndex(resolution, k1 + 1UL, k2, k3);
							var p3 = (int)ToIndex(resolution, k1, k2 - 1UL, k3);
							var p4 = (int)ToIndex(resolution, k1, k2 + 1UL, k3);
							var p5 = (int)ToIndex(resolution, k1, k2, k3 - 1UL);
							var p6 = (int)ToIndex(resolution, k1, k2, k3 + 1UL);

							yield return new Tuple<int, int, double>(p0, p0, 1.0 + (3.0 * this.F));
							yield return new Tuple<int, int, double>(p0, p1, -this.F / 2.0);
							yield return new Tuple<int, int, double>(p0, p2, -this.F / 2.0);
							yield return new Tuple<int, int, double>(p0, p3, -this.F / 2.0);
							yield return new Tuple<int, int, double>(p0, p4, -this.F / 2.0);
							yield return new Tuple<int, int, double>(p0, p5, -this.F / 2.0);
							yield return new Tuple<int, int, double>(p0, p6, -this.F / 2.0);
						}
						if(p0 % step == 0)
						{
							var p = (double)(p0 + 1) / nodes;
							execution.Progress = progress + p * share;
							System.GC.Collect();
							System.GC.WaitForPendingFinalizers();
						}
					}
		}

		/// <summary>Create initial condition for solidification simulation.</summary>
		/// <param name="execution">Task execution interface.</param>
		/// <param name="share">Execution progress increment.</param>
		public void CreateInitialCondition(IParallelExecution execution, double share)
		{
			Log.Report(Format.Caption(nameof(CreateInitialCondition)));

			var layout = this.Data.BaseLayout;
			var resolution = layout.Resolution;
			var range = layout.Range;
			double delta, castingHalfTemp;

			var cellSize = layout.CellSize;
			delta = cellSize.Magnitude;
			// Midpoint between sand temperature 0 and casting temperature 1, placed on the surface
			// where proximity is zero.
			castingHalfTemp = 0.5 * (0.0 + 1.0);

			for(var k3 = 0UL; k3 < range.Max.N3; ++k3)
				for(var k2 = 0UL; k2 < range.Max.N2; ++k2)
					for(var k1 = 0UL; k1 < range.Max.N1; ++k1)
					{
						var p = new Natural3(k1, k2, k3);
						var idx = (int)ToIndex(resolution, p);
						// Proximity is read as signed distance: negative outside the casting,
						// positive inside. Nodes within one cell diagonal of the surface get a
						// linear ramp so the temperature does not jump.
						var pro = this.Data.Proximity[p];
						if(pro < -delta)
						{
							this.Up[idx] = this.Tm; // molding sand temperature
							// Sand nodes are never tracked, so their modulus stays 0.
							this.M[idx] = 0.0;
						}
						else if(pro < 0)
						{
							this.Up[idx] = Function.Lerp(this.Tm, castingHalfTemp, 1.0 + (pro / delta));
							this.Casting.Add(idx);
							// double.MaxValue marks a casting node that has not yet solidified.
							this.M[idx] = double.MaxValue;
						}
						else if(pro < delta)
						{
							this.Up[idx] = Function.Lerp(castingHalfTemp, this.Tc, pro / delta);
							this.Casting.Add(idx);
							this.M[idx] = double.MaxValue;
						}
						else
						{
							this.Up[idx] = this.Tc;
							this.Casting.Add(idx);
							this.M[idx] = double.MaxValue;
						}
					}
			execution.Progress += share;
		}

		/// <summary>Computes the constant terms for each time iteration of the discretized PDE model.</summary>
		public void UpdateConstantTerms()
		{
			var layout = this.Data.BaseLayout;
			var resolution = layout.Resolution;
			var range = layout.Range;

			for(var k3 = 0UL; k3 < range.Max.N3; ++k3)
				for(var k2 = 0UL; k2 < range.Max.N2; ++k2)
					for(var k1 = 0UL; k1 < range.Max.N1; ++k1)
					{
						var p = new Natural3(k1, k2, k3);
						var p0 = (int)ToIndex(resolution, p);
						if(IsBoundary(resolution, p)) // p0 - D1 - D2 - D3 - U3 - U2 - U1
						{
							this.B[p0] = this.Tb;
						}
						else
						{
							var p1 = (int)ToIndex(resolution, new Natural3(k1 - 1UL, k2, k3));
							var p2 = (int)ToIndex(resolution, new Natural3(k1 + 1UL, k2, k3));
							var p3 = (int)ToIndex(resolution, new Natural3(k1, k2 - 1UL, k3));
							var p4 = (int)ToIndex(resolution, new Natural3(k1, k2 + 1UL, k3));
							var p5 = (int)ToIndex(resolution, new Natural3(k1, k2, k3 - 1UL));
							var p6 = (int)ToIndex(resolution, new Natural3(k1, k2, k3 + 1UL));

							// Explicit half of Crank-Nicolson: (1 - 6*(F/2)) * centre plus F/2
							// times the six neighbours, taken from the previous temperatures.
							this.B[p0] = (1.0 - 3.0 * this.F) * this.Up[p0] + (this.F / 2.0) * (this.Up[p1] + this.Up[p2] + this.Up[p3] + this.Up[p4] + this.Up[p5] + this.Up[p6]);
						}
					}
		}

		/// <summary>Solve system of linear equations.</summary>
		public void SolveEquationSystem() => this.S.Solve(this.A, this.B, this.Uc, this.It, this.P);

		/// <summary>Estimate solidification time and check termination.</summary>
		public void UpdateSolidificationTime()
		{
			var layout = this.Data.BaseLayout;
			var resolution = layout.Resolution;
			var range = layout.Range;
			var progressing = false;

			// update modulus by computing solidification time based on a interpolated solidification start time
			foreach(var node in this.Casting)
			{
				// Only unsolidified nodes are checked; the loop keeps running while any casting
				// node remains above Ts.
				if(this.M[node] == double.MaxValue)
				{
					progressing = true;
					if(this.Uc[node] <= this.Ts)
					{
						// The crossing of Ts happens between the two time levels; the fraction
						// locates it inside the step. For example, Up = 0.6 and Uc = 0.4 give 0.5,
						// so the time is Time + Dt/2.
						var interp = Function.InverseLerp(this.Ts, this.Up[node], this.Uc[node]);
						var time = Function.Lerp(this.Time, this.Time + this.Dt, interp);

						// Inverts time = K * M^N, so with N = 2 the modulus is sqrt(time / K).
						this.M[node] = Function.Pow(time / this.K, 1.0 / this.N);
						this.Counter++;
					}
				}
			}

			// updating global temperatures and time iterators
			this.Uc.CopyTo(this.Up);
			this.Time += this.Dt;
			// If a node never reaches Ts, for example one kept warm by its neighbours, this loop
			// does not end.
			if(!progressing)
			{
				this.Done = true;
			}
		}

		/// <summary>Copies the resulting modulus values to the wall thickness of the discretization.</summary>
		public void CopyOutputData(IParallelExecution execution, double share)
		{
			Log.Report(Format.Caption(nameof(CopyOutputData)));

			var layout = this.Data.BaseLayout;
			var resolution = layout.Resolution;
			var range = layout.Range;
			foreach(var position in range)
			{
				var idx = (int)ToIndex(resolution, position);
				// Sand nodes keep 0; solidified nodes store a tenth of the modulus.
				this.Data.DiffusiveModulus[position] = this.M[idx] * 0.1;
			}
			execution.Progress += share;
		}

		/// <summary>Applies a gaussian filter to the resulting modulus values in the wall thickness of discretization.</summary>
		public void FilterOutputData(IParallelExecution execution, double share)
		{
			Log.Report(Format.Caption(nameof(FilterOutputData)));

			var layout = this.Data.BaseLayout;
			var resolution = layout.Resolution;
			var range = layout.Range;
			Application.Instance.ComputationModule.GaussianBlur(this.Data.DiffusiveModulus, this.Data.DiffusiveModulus, this.Data.TempScalars, 1, 1.0, range);

			execution.Progress += share;
		}

		/// <summary>Free all allocated memory from the background task.</summary>
		public void FreeMemory()
		{
			Log.Report(Format.Caption(nameof(FreeMemory)));
			this.A = null;
			this.B = null;
			this.M = null;
			this.Uc = null;
			this.Up = null;
			this.Casting = null;
			// Drops the large vectors and the matrix right away so their memory is returned after
			// a run.
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
		}

		/// <summary>Computes flattened index from 3D index.</summary>
		private static ulong ToIndex(Natural3 resolution, ulong pos1, ulong pos2, ulong pos3) => (resolution.N1 * resolution.N2 * pos3) + (resolution.N1 * pos2) + pos1;

		/// <summary>Computes flattened index from 3D index.</summary>
		private static ulong ToIndex(Natural3 resolution, Natural3 position) => (resolution.N1 * resolution.N2 * position.N3) + (resolution.N1 * position.N2) + position.N1;

		/// <summary>Returns true if the index is a boundary node.</summary>
		private static bool IsBoundary(Natural3 resolution, ulong pos1, ulong pos2, ulong pos3) => pos1 == 0UL || pos2 == 0UL || pos3 == 0UL || pos1 == (resolution.N1 - 1UL) || pos2 == (resolution.N2 - 1UL) || pos3 == (resolution.N3 - 1UL);

		/// <summary>Returns true if the index is a boundary node.</summary>
		private static bool IsBoundary(Natural3 resolution, Natural3 position) => position.N1 == 0UL || position.N2 == 0UL || position.N3 == 0UL || position.N1 == (resolution.N1 - 1UL) || position.N2 == (resolution.N2 - 1UL) || position.N3 == (resolution.N3 - 1UL);

		public SolidificationSimulation(IWorkspaceDiscretization data) : base(UniqueId.CreateFromPRNG()) => this.Data = data;
	}
}
