using System;
using System.IO;
using System.Linq;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main;
using Ixbera.Main.Analysis;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Design;
using Ixbera.Main.Plotting;
using Ixbera.Tests.Interop;

using Xunit;

using Application = Ixbera.Main.Application;

namespace Ixbera.Tests.Main
{
	/// <summary>
	/// Jobs of the analysis menus and panels, each run below the licence gate (their menus ask for
	/// features that no licence session grants here) on the Interop services over the native
	/// stand-ins, with a stand-in for the user interface only.
	/// </summary>
	[Collection(nameof(ApplicationTests))]
	public class AnalysisPanelTests : IClassFixture<NativeStandIns>
	{
		/// <summary>
		/// The undercut detection runs on the analysis discretization's subdomain and undercut
		/// fields; the stand-in detection fills the undercut field plainly, each cell with its index.
		/// </summary>
		[Fact]
		public void UndercutsAreComputedOnTheDiscretizationAndShown()
		{
			Screen.Start((application, screen) =>
			{
				var project = Project.CreateNew();
				project.Data.DefaultCastingDomain = application.ComputationModule.CreateDomain(project.Data);
				var undercuts = project.Solution.Undercuts;
				Assert.False(undercuts.Licensed);

				var layout = RegularGridLayout.Create(AlignedBox.FromLimits(Real3.Zero, new Real3(40, 30, 20)), 10);
				project.Data.Analysis.Initialize(layout);
				var cells = layout.CellCount;
				Assert.Equal(SolutionState.Outdated, undercuts.State);

				var task = undercuts.Update(false);
				Assert.Equal("Undercut Detection", Assert.IsType<DialogTask>(screen.Dialogs.Peek()).Name);
				screen.Step(() => task.Status == TaskStatus.Terminated);

				Assert.Equal(TaskResult.Success, task.Result);
				Assert.Equal(SolutionState.Ready, undercuts.State);
				Assert.Equal(cells - 1.0, project.Data.Analysis.Undercuts[cells - 1]);
				Assert.Equal((cells - 1) / 2.0, undercuts.IsosurfaceThreshold);
				Assert.Same(undercuts, project.Solution.CurrentSolution);
				Assert.Same(undercuts.Field, application.UserInterface.PrimaryView.Mapping.DataSource);
			});
		}

		/// <summary>
		/// Two zones made by the panel's Create command hold 100 % each; when the first one's share
		/// editor commits 30 %, the other zone takes the remaining 70 %.
		/// </summary>
		[Fact]
		public void FeedingZoneShareEditRebalancesTheOtherZone()
		{
			Screen.Start((application, screen) =>
			{
				var project = Project.CreateNew();
				var panel = project.FeedingZones;
				panel.CreateCommand.Execute();
				panel.CreateCommand.Execute();
				var zones = project.Data.FeedingZones.Filter<FeedingZone>().ToArray();
				Assert.Equal(new[] { "Zone 1", "Zone 2" }, zones.Select(zone => zone.Name));

				var share = zones[0].VolumeShareProperty;
				share.Focused = true;
				share.Value = 30.0;
				share.Focused = false;

				Assert.Equal(30.0, zones[0].VolumeShare);
				Assert.Equal(70.0, zones[1].VolumeShare);
			});
		}

		/// <summary>
		/// The projected parting plane, marked and removed through the demolding panel, is no longer
		/// projected.
		/// </summary>
		[Fact]
		public void RemovedPartingPlaneIsNoLongerProjected()
		{
			Screen.Start((application, screen) =>
			{
				var project = Project.CreateNew();
				var panel = project.Demolding;
				panel.AddPartingPlaneCommand.Execute();
				panel.AddPartingPlaneCommand.Execute();
				var planes = project.Data.PartingPlanes.Filter<PartingPlane>().ToArray();
				project.Data.Demolding.ProjectedPartingPlane = planes[0];
				Assert.Equal("Parting Plane 1", project.Data.Demolding.ProjectedPartingPlane.Name);

				planes[0].Marked = true;
				panel.RemoveCommand.Execute();

				Assert.Null(project.Data.Demolding.ProjectedPartingPlane);
				Assert.Same(planes[1], project.Data.PartingPlanes.Single());
				Assert.True(planes[0].Destroyed);
			});
		}

		/// <summary>
		/// A domain's material property opens the material picker through its Select command; the
		/// picker cancelled, the domain keeps its material and the selection ends without an
		/// exception.
		/// </summary>
		[Fact]
		public void CancelledMaterialPickKeepsTheMaterial()
		{
			Screen.Start((application, screen) =>
			{
				var exceptions = new Records();
				Log.RegisterWriter(exceptions);
				try
				{
					var project = Project.CreateNew();
					var domain = application.ComputationModule.CreateDomain(project.Data);
					var material = application.ComputationModule.CreateCastingMaterial();
					domain.Material = material;

					((Ixbera.Interop.Common.Binding.PropertyEntity)domain.MaterialProperty).SelectCommand.Execute();
					var picker = screen.Until<DialogSelectMaterial>();
					picker.CancelCommand.Execute();
					// A few ticks take the selection past the closed picker to its end.
					var ticks = 0;
					screen.Step(() => ++ticks > 10);

					Assert.Equal(0, exceptions.Count);
					Assert.Same(material, domain.Material);
				}
				finally
				{
					Log.UnregisterWriter(exceptions);
				}
			});
		}

		/// <summary>
		/// A thermal modulus run by its Update command, stopped by time, fills the protocol list; Show
		/// Protocol Curves opens it, and with a protocol pushed, Export Table asks for a path and
		/// writes the protocol's curve as a table, one row per knot with the parameter last; Close
		/// detaches the shown plot from the view.
		/// </summary>
		[Fact]
		public void ProtocolTableIsWritten()
		{
			Screen.Start((application, screen) =>
			{
				var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
				try
				{
					var project = screen.NewProject();
					project.Data.DefaultCastingDomain.Material = application.ComputationModule.CreateCastingMaterial();
					project.Data.DefaultMoldingDomain.Material = application.ComputationModule.CreateMoldingMaterial();
					project.Data.Analysis.Initialize(RegularGridLayout.Create(AlignedBox.FromLimits(Real3.Zero, new Real3(40, 30, 20)), 10));
					var modulus = project.Solution.AdvancedModulus;
					modulus.TerminationCriterion = TerminationCriterionCode.Time;
					modulus.TerminationTime = 120;

					modulus.UpdateCommand.Execute();
					// The View updates the task dialogs from its timer.
					screen.Step(() => { (screen.Dialogs.Peek() as DialogTask)?.Update(); return modulus.State == SolutionState.Ready; });
					Assert.Equal(project.Data.Domains.Count, modulus.ProtocolCurveList.Count);

					modulus.ShowProtocolCurvesCommand.Execute();
					var dialog = screen.Until<DialogProtocolCurves>();
					// Before a protocol is pushed, Create Image takes nothing.
					dialog.CreateImageCommand.Execute();
					dialog.ProtocolListView.Items.First().PushCommand.Execute();
					var curve = dialog.CurrentProtocol.Curve;
					Assert.NotEmpty(curve.Knots);

					screen.Answers[nameof(IUserInterface.ShowSaveFileDialog)] = path;
					dialog.ExportTableCommand.Execute();

					Assert.Equal(new[] { "Temperature (°C),Time (s)" }.Concat(curve.Knots.Select(knot => FormattableString.Invariant($"{knot.Value},{knot.Parameter}"))),
						File.ReadAllLines(path));

					// Closing the dialog destroys its view, which hands the shown plot back.
					var plot = dialog.View.Plot;
					dialog.CloseCommand.Execute();
					Assert.Null(plot.Parent);
					Assert.Null(plot.HorizontalAxisProperty.Source);
				}
				finally
				{
					File.Delete(path);
				}
			});
		}

		/// <summary>
		/// Counts the exceptions the log is given.
		/// </summary>
		internal sealed class Records : ILogWriter
		{
			public int Count { get; private set; }

			public void Write(LogRecord record)
			{
				if (record.Category == LogCategory.Exception)
					Count++;
			}
		}
	}
}
