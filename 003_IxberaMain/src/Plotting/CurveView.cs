namespace Ixbera.Main.Plotting
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using Ixbera.Base;
	using Ixbera.Base.Binding;
	using Ixbera.Base.Input;
	using Ixbera.Base.Math;
	using Ixbera.Base.Text;
	using Ixbera.Main.Design;
	using Ixbera.Main.Input;
	using Color = Ixbera.Base.Color;
	using Application = Ixbera.Main.Application;

	/// <summary>
	/// Represents a view for curve plots.
	/// </summary>
	public class CurveView : Editor
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CurveView"/> class.
		/// </summary>
		/// <param name="gizmos">
		/// The custom gizmos that should be associated with the workspace.
		/// </param>
		/// <param name="keyboard">
		/// The keyboard adapter used for keyboard input.
		/// </param>
		/// <param name="mouse">
		/// The mouse adapter used for mouse input.
		/// </param>
		public CurveView(
			IEnumerable<BasicGizmo> gizmos,
			IKeyboardAdapter keyboard,
			IMouseAdapter mouse) : base(keyboard, mouse)
		{
			this.Gizmos = new List<BasicGizmo>(gizmos ?? Enumerable.Empty<BasicGizmo>());

			this.Workspace = new ProjectWorkspace();

			this.AddFeature(this.PlotProperty = new PropertyEntity()
			{
				Caption = Format.Caption(nameof(this.Plot)),
			});

			this.AddFeature(this.HorizontalAxisProperty = new PropertyEnumeration()
			{
				Caption = Format.Caption(nameof(this.HorizontalAxis)),
				Value = (ulong)CurveAxis.ParameterT,
				Type = typeof(CurveAxis),
			});

			this.AddFeature(this.HorizontalAxisNameProperty = new PropertyString()
			{
				Caption = Format.Caption(nameof(this.HorizontalAxisName)),
				Value = "Parameter",
			});

			this.AddFeature(this.HorizontalAxisUnitProperty = new PropertyString()
			{
				Caption = Format.Caption(nameof(this.HorizontalAxisUnit)),
				Value = "t",
			});

			this.AddFeature(this.HorizontalRangeMinProperty = new PropertyReal()
			{
				Caption = Format.Caption(nameof(this.HorizontalRangeMin)),
				Label = "Min",
				Value = -1,
			});

			this.AddFeature(this.HorizontalRangeMaxProperty = new PropertyReal()
			{
				Caption = Format.Caption(nameof(this.HorizontalRangeMax)),
				Label = "Max",
				Value = 1,
			});

			this.AddFeature(this.VerticalAxisProperty = new PropertyEnumeration()
			{
				Caption = Format.Caption(nameof(this.VerticalAxis)),
				Type = typeof(CurveAxis),
				Value = (ulong)CurveAxis.ValueX,
			});

			this.AddFeature(this.VerticalAxisNameProperty = new PropertyString()
			{
				Caption = Format.Caption(nameof(this.VerticalAxisName)),
				Value = "Value",
			});

			this.AddFeature(this.VerticalAxisUnitProperty = new PropertyString()
			{
				Caption = Format.Caption(nameof(this.VerticalAxisUnit)),
				Value = "x",
			});

			this.AddFeature(this.VerticalRangeMinProperty = new PropertyReal()
			{
				Caption = Format.Caption(nameof(this.VerticalRangeMin)),
				Label = "Min",
				Value = -1,
			});

			this.AddFeature(this.VerticalRangeMaxProperty = new PropertyReal()
			{
				Caption = Format.Caption(nameof(this.VerticalRangeMax)),
				Label = "Max",
				Value = 1,
			});

			this.AddFeature(this.LabelConfigHorizontalProperty = new PropertyEntity()
			{
				Caption = Format.Caption(nameof(this.LabelConfigHorizontal)),
				Value = new PlotLabelConfig(),
			});

			this.AddFeature(this.LabelConfigVerticalProperty = new PropertyEntity()
			{
				Caption = Format.Caption(nameof(this.LabelConfigVertical)),
				Value = new PlotLabelConfig(),
			});

			this.AddFeature(this.CenterViewCommand = new Command()
			{
				Caption = Format.Caption(nameof(this.CenterView)),
				Description = "Adjusts the view to fit the entire plot.",
				Glyph = GlyphType.CurveCenter,
				Hotkey = new Hotkey("C"),
				Action = this.CenterView,
			});

			this.AddFeature(this.BackgroundProperty = new PropertyLogical()
			{
				Caption = Format.Caption(nameof(this.View.Background)),
				GlyphTrue = GlyphType.LogicalTrue,
				GlyphFalse = GlyphType.LogicalFalse,
			});
			this.BackgroundProperty.ToggleCommand.Caption = Format.Caption(nameof(this.View.Background));
			this.BackgroundProperty.ToggleCommand.Description = "Toggles the visibility of the background.";

			this.AddFeature(this.GraticuleProperty = new PropertyLogical()
			{
				Caption = Format.Caption(nameof(this.Graticule)),
				GlyphTrue = GlyphType.GraticuleVisibleTrue,
				GlyphFalse = GlyphType.GraticuleVisibleFalse,
			});
			this.GraticuleProperty.ToggleCommand.Caption = Format.Caption(nameof(this.Graticule));
			this.GraticuleProperty.ToggleCommand.Description = "Toggles the visibility of the graticule.";

			this.AddFeature(this.SnappingProperty = new PropertyLogical()
			{
				Caption = "Snapping",
				GlyphTrue = GlyphType.GraticuleSnappingTrue,
				GlyphFalse = GlyphType.GraticuleSnappingFalse,
			});
			this.SnappingProperty.ToggleCommand.Caption = "Snapping";
			this.SnappingProperty.ToggleCommand.Description = "Toggles the graticule snapping feature.";

			this.LabelsHorizontal = new List<OverlayText>();
			this.LabelsVertical = new List<OverlayText>();
			this.LabelBarHorizontal = new LabelBarGizmo(this, true);
			this.LabelBarVertical = new LabelBarGizmo(this, false);
			this.UpdateGuard = new FeedbackGuard();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the plot associated with this view.
		/// </summary>
		public CurvePlot Plot
		{
			get
			{
				return this.PlotProperty.Value as CurvePlot;
			}

			set
			{
				this.PlotProperty.Value = value;
			}
		}

		/// <summary>
		/// Gets the plot workspace associated with this view.
		/// </summary>
		public ProjectWorkspace Workspace
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the view maintained by this plot view.
		/// </summary>
		public WorkspaceView View
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the camera used by the curve view.
		/// </summary>
		public CameraPlot Camera
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the plot graticule.
		/// </summary>
		public GraticulePlot Graticule
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the horizontal axis of the curve view camera.
		/// </summary>
		public CurveAxis HorizontalAxis
		{
			get
			{
				return (CurveAxis)this.HorizontalAxisProperty.Value;
			}

			set
			{
				this.HorizontalAxisProperty.Value = (ulong)value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the horizontal axis.
		/// </summary>
		public string HorizontalAxisName
		{
			get
			{
				return this.HorizontalAxisNameProperty.Value;
			}

			set
			{
				this.HorizontalAxisNameProperty.Value = value;
			}
		}

		/// <summary>
		/// Gets or sets a unit of measurement associated with the horizontal axis.
		/// </summary>
		public string HorizontalAxisUnit
		{
			get
			{
				return this.HorizontalAxisUnitProperty.Value;
			}

			set
			{
				this.HorizontalAxisUnitProperty.Value = value;
			}
		}

		/// <summary>
		/// Gets or sets the minimum value of the horizontal range.
		/// </summary>
		public double HorizontalRangeMin
		{
			get
			{
				return this.HorizontalRangeMinProperty.Value;
			}

			set
			{
				this.HorizontalRangeMinProperty.Value = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum value of the horizontal range.
		/// </summary>
		public double HorizontalRangeMax
		{
			get
			{
				return this.HorizontalRangeMaxProperty.Value;
			}

			set
			{
				this.HorizontalRangeMaxProperty.Value = value;
			}
		}

		/// <summary>
		/// Gets or sets the vertical axis of the curve view camera.
		/// </summary>
		public CurveAxis VerticalAxis
		{
			get
			{
				return (CurveAxis)this.VerticalAxisProperty.Value;
			}

			set
			{
				this.VerticalAxisProperty.Value = (ulong)value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the vertical axis.
		/// </summary>
		public string VerticalAxisName
		{
			get
			{
				return this.VerticalAxisNameProperty.Value;
			}

			set
			{
				this.VerticalAxisNameProperty.Value = value;
			}
		}

		/// <summary>
		/// Gets or sets a unit of measurement associated with the vertical axis.
		/// </summary>
		public string VerticalAxisUnit
		{
			get
			{
				return this.VerticalAxisUnitProperty.Value;
			}

			set
			{
				this.VerticalAxisUnitProperty.Value = value;
			}
		}

		/// <summary>
		/// Gets or sets the minimum value of the vertical range.
		/// </summary>
		public double VerticalRangeMin
		{
			get
			{
				return this.VerticalRangeMinProperty.Value;
			}

			set
			{
				this.VerticalRangeMinProperty.Value = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum value of the vertical range.
		/// </summary>
		public double VerticalRangeMax
		{
			get
			{
				return this.VerticalRangeMaxProperty.Value;
			}

			set
			{
				this.VerticalRangeMaxProperty.Value = value;
			}
		}

		/// <summary>
		/// Gets the label configuration for the horizontal access.
		/// </summary>
		public PlotLabelConfig LabelConfigHorizontal
		{
			get
			{
				return this.LabelConfigHorizontalProperty.Value as PlotLabelConfig;
			}
		}

		/// <summary>
		/// Gets the label configuration for the vertical access.
		/// </summary>
		public PlotLabelConfig LabelConfigVertical
		{
			get
			{
				return this.LabelConfigVerticalProperty.Value as PlotLabelConfig;
			}
		}

		#region Gizmos

		/// <summary>
		/// Gets the gizmo for the horizontal label bar.
		/// </summary>
		public LabelBarGizmo LabelBarHorizontal
		{
			get;
		}

		/// <summary>
		/// Gets the gizmo for the vertical label bar.
		/// </summary>
		public LabelBarGizmo LabelBarVertical
		{
			get;
		}

		#endregion

		#region Thread Synchronization

		private FeedbackGuard UpdateGuard
		{
			get;
		}

		#endregion

		#region Other

		private List<BasicGizmo> Gizmos
		{
			get;
		}

		private List<OverlayText> LabelsHorizontal
		{
			get;
		}

		private List<OverlayText> LabelsVertical
		{
			get;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the property that represents the plot target of this view.
		/// </summary>
		public IPropertyEntity PlotProperty
		{
			get;
		}

		/// <summary>
		/// Gets the property that represents the curve axis of the horizontal camera axis.
		/// </summary>
		public IPropertyEnumeration HorizontalAxisProperty
		{
			get;
		}

		/// <summary>
		/// Gets the property that represents the name of the curve view horizontal axis.
		/// </summary>
		public IPropertyString HorizontalAxisNameProperty
		{
			get;
		}

		/// <summary>
		/// Gets the property that represents the unit of measurement of the horizontal axis.
		/// </summary>
		public IPropertyString HorizontalAxisUnitProperty
		{
			get;
		}

		/// <summary>
		/// Gets the property that represents the minimum value of the horizontal designator range.
		/// </summary>
		public IPropertyReal HorizontalRangeMinProperty
		{
			get;
		}

		/// <summary>
		/// Gets the property that represents the maximum value of the horizontal designator range.
		/// </summary>
		public IPropertyReal HorizontalRangeMaxProperty
		{
			get;
		}

		/// <summary>
		/// Gets the property that represents the curve axis of the vertical camera axis.
		/// </summary>
		public IPropertyEnumeration VerticalAxisProperty
		{
			get;
		}

		/// <summary>
		/// Gets the property that represents the name of the curve view vertical axis.
		/// </summary>
		public IPropertyString VerticalAxisNameProperty
		{
			get;
		}

		/// <summary>
		/// Gets the property that represents the unit of measurement of the vertical axis.
		/// </summary>
		public IPropertyString VerticalAxisUnitProperty
		{
			get;
		}

		/// <summary>
		/// Gets the property that represents the minimum value of the vertical designator range.
		/// </summary>
		public IPropertyReal VerticalRangeMinProperty
		{
			get;
		}

		/// <summary>
		/// Gets the property that represents the maximum value of the vertical designator range.
		/// </summary>
		public IPropertyReal VerticalRangeMaxProperty
		{
			get;
		}

		/// <summary>
		/// Gets the property that represents the label config for the horizontal axis.
		/// </summary>
		public IPropertyEntity LabelConfigHorizontalProperty
		{
			get;
		}

		/// <summary>
		/// Gets the property that represents the label config for the vertical axis.
		/// </summary>
		public IPropertyEntity LabelConfigVerticalProperty
		{
			get;
		}

		#endregion

		#region Commands

		/// <summary>
		/// Gets the command used to center the view on the active plot.
		/// </summary>
		public ICommand CenterViewCommand
		{
			get;
		}

		#endregion

		#region Feature Properties

		/// <summary>
		/// Gets the property that determines whether the background is enabled.
		/// </summary>
		public IPropertyLogical BackgroundProperty
		{
			get;
		}

		/// <summary>
		/// Gets the property that determines whether the Graticule is enabled.
		/// </summary>
		public IPropertyLogical GraticuleProperty
		{
			get;
		}

		/// <summary>
		/// Gets the property that determines whether the graticule supports snapping.
		/// </summary>
		public IPropertyLogical SnappingProperty
		{
			get;
		}

		#endregion

		#endregion

		#region Methods

		/// <summary>
		/// Centers the camera around active plot.
		/// </summary>
		public void CenterView()
		{
			var box = AlignedBox.Empty;

			if (this.Plot != null)
			{
				// A plot without a mesh contributes an empty box, so it falls back to the 0..1
				// ranges below.
				box |= this.Plot.Mesh?.Bounds ?? AlignedBox.Empty;
			}
			else
			{
				foreach (var entity in this.Workspace.Tree)
				{
					{
						if (entity is CurvePlot plot)
						{
							box |= plot.Mesh?.Bounds ?? AlignedBox.Empty;
						}
					}
				}
			}

			if (box.IsValid)
			{
				// Adds 10% margin on each side, with at least 0.001 so flat or single-point data
				// still gets a nonzero range. Example: X from 0 to 10 becomes -1..11.
				this.HorizontalRangeMin = box.Min.X - (Function.Max(box.Size.X * 0.1, 0.001));
				this.HorizontalRangeMax = box.Max.X + (Function.Max(box.Size.X * 0.1, 0.001));
				this.VerticalRangeMin = box.Min.Y - (Function.Max(box.Size.Y * 0.1, 0.001));
				this.VerticalRangeMax = box.Max.Y + (Function.Max(box.Size.Y * 0.1, 0.001));
			}
			else
			{
				this.HorizontalRangeMin = 0;
				this.HorizontalRangeMax = 1;
				this.VerticalRangeMin = 0;
				this.VerticalRangeMax = 1;
			}
		}

		/// <summary>
		/// Determines whether <paramref name="range"/> is large enough to display.
		/// </summary>
		/// <param name="range">
		/// A range.
		/// </param>
		/// <param name="decimalPlaces">
		/// The number of decimal places to check against.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if <paramref name="range"/> is large enough to display; otherwise,
		/// <see langword="false"/>.
		/// </returns>
		public bool IsValidRange(Range<double> range, ulong decimalPlaces)
		{
			double baseSize = this.Graticule.FindBaseSize(range);
			double maxValue = 1.0 / Function.Pow10(decimalPlaces);

			if (baseSize < maxValue)
			{
				return false;
			}

			return true;
		}

		#region Initialization and Destruction

		/// <summary>
		/// With this method, the derived class can provide custom initialization behavior.
		/// </summary>
		/// <param name="dependencies">
		/// A list of dependent base objects.
		/// </param>
		protected override void OnInitialize(IReadOnlyEntityList dependencies)
		{
			base.OnInitialize(dependencies);

			// ROOT
			this.Workspace.Basis.Gizmo.Visible = false;
			this.Workspace.Locator.Visible = false;
			this.Workspace.Basis.ForwardDirection = Real3.Direction.PositiveX3;
			this.Workspace.Basis.UpwardDirection = Real3.Direction.PositiveX2;
			this.Workspace.Basis.Handedness = Orientation.LeftHanded;

			// CAMERA
			this.Camera = new CameraPlot();
			this.Camera.Parent = this.Workspace.Cameras;
			this.Camera.Name = "Plot Camera";

			// VIEW
			this.View = new WorkspaceView(
				Application.Instance.UserInterface.Keyboard,
				Application.Instance.UserInterface.Mouse);
			this.View.Initialize(new EntityList());
			this.View.Name = "Curve View";
			this.View.Workspace = this.Workspace;
			this.View.Camera = this.Camera;
			this.View.Mode = ViewMode.Plot;
			this.View.Background.BottomLeftColor = new Color(72, 72, 72);
			this.View.Background.BottomRightColor = new Color(72, 72, 72);
			this.View.Background.TopLeftColor = new Color(72, 72, 72);
			this.View.Background.TopRightColor = new Color(72, 72, 72);

			// CAMERA
			this.Camera.ProjectionMode = CameraProjectionMode.Orthographic;
			// Orthographic mode is set before Adjust, so the fit uses a flat projection.
			this.Camera.Adjust(Real3.NegativeX3, AlignedBox.CentralUnitCube);

			// ADAPTER
			ActionCurveView adapter = new ActionCurveView(this, this.Workspace, this.View.Keyboard, this.View.Mouse);
			adapter.Initialize(new EntityList());
			this.Workspace.CurrentAction = adapter;

			// GRATICULE
			this.Graticule = new GraticulePlot();
			// The graticule is given the view as a dependency, so the view must already be
			// initialized.
			this.Graticule.Initialize(new EntityList() { this.View });

			// GIZMOS
			LabelBarHorizontal.Initialize(new EntityList());
			LabelBarVertical.Initialize(new EntityList());

			this.LabelBarHorizontal.Parent = this.Workspace.Root;
			this.LabelBarVertical.Parent = this.Workspace.Root;

			foreach (var gizmo in this.Gizmos)
			{
				gizmo.Initialize(new EntityList());
				gizmo.Parent = this.Workspace.Root;
			}

			// CALLBACKS
			this.View.ScreenResolutionProperty.ValueChanged += this.HandleScreenResolutionChanged;
			this.Camera.CameraUpdated += this.HandleCameraUpdated;
			this.HorizontalAxisProperty.ValueChanged += this.HandleAxisChanged;
			this.HorizontalRangeMinProperty.ValueChanged += this.HandleHorizontalRangeMinChanged;
			this.HorizontalRangeMaxProperty.ValueChanged += this.HandleHorizontalRangeMaxChanged;
			this.VerticalAxisProperty.ValueChanged += this.HandleAxisChanged;
			this.VerticalRangeMinProperty.ValueChanged += this.HandleVerticalRangeMinChanged;
			this.VerticalRangeMaxProperty.ValueChanged += this.HandleVerticalRangeMaxChanged;
			this.PlotProperty.ValueChanged += this.HandlePlotChanged;
			this.Graticule.BaseSizeProperty.ValueChanged += this.HandleGraticuleBaseSizeChanged;
			this.Graticule.SubdivisionProperty.ValueChanged += this.HandleGraticuleSubdivisionChanged;
			this.LabelConfigHorizontal.DecimalPlacesProperty.ValueChanged += this.HandleDecimalPlacesChanged;
			this.LabelConfigHorizontal.OffsetProperty.ValueChanged += this.HandleOffsetChanged;
			this.LabelConfigHorizontal.TextSizeProperty.ValueChanged += this.HandleTextSizeChanged;
			this.LabelConfigHorizontal.TintProperty.ValueChanged += this.HandleTintChanged;
			this.LabelConfigHorizontal.NumericFormatProperty.ValueChanged += this.HandleDisplayModeChanged;
			this.LabelConfigVertical.DecimalPlacesProperty.ValueChanged += this.HandleDecimalPlacesChanged;
			this.LabelConfigVertical.OffsetProperty.ValueChanged += this.HandleOffsetChanged;
			this.LabelConfigVertical.TextSizeProperty.ValueChanged += this.HandleTextSizeChanged;
			this.LabelConfigVertical.TintProperty.ValueChanged += this.HandleTintChanged;
			this.LabelConfigVertical.NumericFormatProperty.ValueChanged += this.HandleDisplayModeChanged;

			// BIND FEATURE PROPERTIES
			this.BackgroundProperty.Source = this.View.Background.EnabledProperty;
			this.GraticuleProperty.Source = this.Graticule.VisibleProperty;
			this.SnappingProperty.Source = this.Graticule.SnappingProperty;

			// FINALIZE INITIALIZATION
			this.CenterView();
			this.UpdateTicksAndLabels();
		}

		/// <summary>
		/// With this method, the derived class can provide custom destruction behavior.
		/// </summary>
		protected override void OnDestroy()
		{
			// LABEL BAR GIZMO
			this.LabelBarHorizontal.Parent = null;
			this.LabelBarVertical.Parent = null;

			// GIZMOS
			foreach (var gizmo in this.Gizmos)
			{
				gizmo.Parent = null;
				gizmo.Destroy();
			}

			this.Gizmos.Clear();

			// LABELS
			foreach (var label in this.LabelsHorizontal)
			{
				label.Parent = null;
			}

			this.LabelsHorizontal.Clear();

			foreach (var label in this.LabelsVertical)
			{
				label.Parent = null;
			}

			this.LabelsVertical.Clear();

			// CALLBACKS
			this.View.ScreenResolutionProperty.ValueChanged -= this.HandleScreenResolutionChanged;
			this.Camera.CameraUpdated -= this.HandleCameraUpdated;
			this.HorizontalAxisProperty.ValueChanged -= this.HandleAxisChanged;
			this.HorizontalRangeMinProperty.ValueChanged -= this.HandleHorizontalRangeMinChanged;
			this.HorizontalRangeMaxProperty.ValueChanged -= this.HandleHorizontalRangeMaxChanged;
			this.VerticalAxisProperty.ValueChanged -= this.HandleAxisChanged;
			this.VerticalRangeMinProperty.ValueChanged -= this.HandleVerticalRangeMinChanged;
			this.VerticalRangeMaxProperty.ValueChanged -= this.HandleVerticalRangeMaxChanged;
			this.Graticule.BaseSizeProperty.ValueChanged -= this.HandleGraticuleBaseSizeChanged;
			this.Graticule.SubdivisionProperty.ValueChanged -= this.HandleGraticuleSubdivisionChanged;
			this.LabelConfigHorizontal.DecimalPlacesProperty.ValueChanged -= this.HandleDecimalPlacesChanged;
			this.LabelConfigHorizontal.OffsetProperty.ValueChanged -= this.HandleOffsetChanged;
			this.LabelConfigHorizontal.TextSizeProperty.ValueChanged -= this.HandleTextSizeChanged;
			this.LabelConfigHorizontal.TintProperty.ValueChanged -= this.HandleTintChanged;
			this.LabelConfigHorizontal.NumericFormatProperty.ValueChanged -= this.HandleDisplayModeChanged;
			this.LabelConfigVertical.DecimalPlacesProperty.ValueChanged -= this.HandleDecimalPlacesChanged;
			this.LabelConfigVertical.OffsetProperty.ValueChanged -= this.HandleOffsetChanged;
			this.LabelConfigVertical.TextSizeProperty.ValueChanged -= this.HandleTextSizeChanged;
			this.LabelConfigVertical.TintProperty.ValueChanged -= this.HandleTintChanged;
			this.LabelConfigVertical.NumericFormatProperty.ValueChanged -= this.HandleDisplayModeChanged;

			this.Graticule.Destroy();
			this.Graticule = null;

			this.View.Destroy();
			this.View = null;

			this.Camera = null;

			// Setting this to null raises HandlePlotChanged, which detaches the plot and unbinds
			// its axes.
			this.Plot = null;
			this.PlotProperty.ValueChanged -= this.HandlePlotChanged;

			// The action adapter created in OnInitialize is destroyed here, before the workspace
			// reference is dropped.
			this.Workspace.CurrentAction?.Destroy();
			this.Workspace = null;

			base.OnDestroy();
		}

		#endregion

		#region Axis

		/// <summary>
		/// Updates the ticks and labels of the various graticules.
		/// </summary>
		private void UpdateTicksAndLabels()
		{
			this.UpdateVerticalLabels();
			this.UpdateHorizontalLabels();
		}

		/// <summary>
		/// Updates the ticks and labels on the horizontal graticule.
		/// </summary>
		private void UpdateHorizontalLabels()
		{
			var range = this.View.GetCameraRangeHorizontal();
			// The number of grid steps visible, as a fraction. Example: range -1..1 with base size
			// 0.5 gives 4.
			var count = (range.Max - range.Min) / this.Graticule.BaseSize.X1;
			// Snaps the first tick to the nearest grid multiple, which can lie slightly below
			// range.Min. Example: -0.9 with step 0.5 rounds -1.8 to -2, giving a start of -1.
			var start = Function.Round(
				range.Min / this.Graticule.BaseSize.X1,
				0) * this.Graticule.BaseSize.X1;

			// Create/Update Labels
			int origin = this.LabelsHorizontal.Count;

			// Compares an int with a fractional count, so 4.2 steps against 0 existing labels
			// creates 5 labels.
			for (int i = 0; i < count - origin; i++)
			{
				OverlayText label = new OverlayText();
				label.Parent = this.Workspace.Gizmos;
				label.HorizontalAlignment = OverlayText.HorizontalAlignmentValue.Center;
				label.VerticalAlignment = OverlayText.VerticalAlignmentValue.Bottom;

				this.LabelsHorizontal.Add(label);
			}

			ulong offset = LabelConfigHorizontal.Offset;
			// A screen point Offset pixels above the bottom edge, normalised by resolution. It is
			// then taken to world space at the near plane so the labels keep a fixed pixel
			// distance from the edge whatever the zoom.
			var pos = new Real2(0, this.View.ScreenResolution.Y - offset) / this.View.ScreenResolution;
			var pos2 = this.View.ScreenToClip(pos, Camera.NearPlane);
			var pos3 = this.View.ClipToView(pos2);
			var pos4 = this.View.ViewToWorld(pos3);

			// Update labels
			int amount = this.LabelsHorizontal.Count;
			double[] positions = new double[amount];

			for (int i = 0; i < amount; i++)
			{
				var label = this.LabelsHorizontal[i];
				var cntr = start + (i * this.Graticule.BaseSize.X1);

				// Only the world Y comes from the edge projection; X follows the tick value.
				label.Transform.GlobalPosition = new Real3(cntr, pos4.Y, 0);

				label.Size = this.LabelConfigHorizontal.TextSize;
				label.Foreground = this.LabelConfigHorizontal.Tint;

				positions[i] = cntr;
			}

			this.UpdateLabelText(this.LabelsHorizontal, positions, LabelConfigHorizontal);
		}

		/// <summary>
		/// Updates the ticks and labels on the vertical graticule.
		/// </summary>
		private void UpdateVerticalLabels()
		{
			var range = this.View.GetCameraRangeVertical();
			var count = (range.Max - range.Min) / this.Graticule.BaseSize.X2;
			var start = Function.Round(
				range.Min / this.Graticule.BaseSize.X2,
				0) * this.Graticule.BaseSize.X2;

			// Create/Update Labels
			int origin = this.LabelsVertical.Count;

			for (int i = 0; i < count - origin; i++)
			{
				OverlayText label = new OverlayText();
				label.Parent = this.Workspace.Gizmos;
				label.HorizontalAlignment = OverlayText.HorizontalAlignmentValue.Left;
				label.VerticalAlignment = OverlayText.VerticalAlignmentValue.Center;

				this.LabelsVertical.Add(label);
			}

			// The vertical labels use a point Offset pixels in from the left edge, projected the
			// same way; only its world X is used.
			var pos = new Real2((double)LabelConfigVertical.Offset, 0) / this.View.ScreenResolution;
			var pos2 = this.View.ScreenToClip(pos, Camera.NearPlane);
			var pos3 = this.View.ClipToView(pos2);
			var pos4 = this.View.ViewToWorld(pos3);

			// Update labels
			int amount = this.LabelsVertical.Count;
			double[] positions = new double[amount];

			for (int i = 0; i < amount; i++)
			{
				var label = this.LabelsVertical[i];
				var cntr = start + (i * this.Graticule.BaseSize.X2);

				label.Transform.GlobalPosition = new Real3(pos4.X, cntr, 0);
				label.Size = this.LabelConfigVertical.TextSize;
				label.Foreground = this.LabelConfigVertical.Tint;

				positions[i] = cntr;
			}

			this.UpdateLabelText(this.LabelsVertical, positions, LabelConfigVertical);
		}

		/// <summary>
		/// Formats the tick values as label text. In fixed-point mode it prints raw values;
		/// otherwise it prints mantissas with a shared "e" exponent. Precision comes from
		/// DecimalPlaces when configured, otherwise from the longest fractional part found.
		/// </summary>
		private void UpdateLabelText(List<OverlayText> labels, double[] positions, PlotLabelConfig config)
		{
			ulong integralPartLength = 0;
			ulong decimalPartLength = 0;

			// Splits the invariant-culture text at '.' and returns the digit counts on either
			// side. Example: -12.25 gives (3, 2), counting the sign. A value printed in exponent
			// notation, such as 1E-05, has no '.' and counts as a whole part of length 5.
			Func<double, Tuple<int, int>> findLength = (x) =>
			{
				string[] lengths = x.ToString(CultureInfo.InvariantCulture).Split('.');

				if (lengths.Length > 1)
					return new Tuple<int, int>(lengths[0].Length, lengths[1].Length);

				return new Tuple<int, int>(lengths[0].Length, 0);
			};

			// Querying the lenght of all seperated parts for alignment
			for (int i = 0; i < positions.Length; i++)
			{
				double p = positions[i];

				var lengths = findLength(p);

				integralPartLength = Function.Max((ulong)lengths.Item1, integralPartLength);
				decimalPartLength = Function.Max((ulong)lengths.Item2, decimalPartLength);
			}

			// Find exponent
			int biggestE = 1;

			for (int i = 0; i < positions.Length; i++)
			{
				double relPos = positions[i];

				if (relPos == 0.0)
					continue;

				// Decimal exponent of the magnitude. Example: 0.004 gives floor(-2.39) = -3, and
				// 250 gives floor(2.39) = 2. Zero is skipped before this line because Log10(0) is
				// negative infinity.
				int currentExp = (int)Function.Floor(Function.Log10(Function.Abs(relPos)));

				// The exponent furthest from zero wins, so one exponent is shared by every label.
				// On equal magnitude the negative one is kept, so ticks at 0.01 and 100 use -2. It
				// starts at 1, so all-zero positions, or ones whose exponents are all 0, -1 or 1,
				// are shown with "e1".
				if (Function.Abs(biggestE) < Function.Abs(currentExp))
					biggestE = currentExp;

				else if (Function.Abs(biggestE) == Function.Abs(currentExp))
					if (currentExp < 0.0)
						biggestE = currentExp;
			}

			// Querying the lenght of all seperated parts for alignment
			ulong integralPartLength2 = 0;
			ulong decimalPartLength2 = 0;

			for (int i = 0; i < positions.Length; i++)
			{
				// Dividing by 10^biggestE gives mantissas that share one exponent. Example: 1500
				// with biggestE 3 becomes 1.5, shown as "1.5e3".
				double p = positions[i] / Function.Pow10(biggestE);

				var lengths = findLength(p);

				integralPartLength2 = Function.Max((ulong)lengths.Item1, integralPartLength2);
				decimalPartLength2 = Function.Max((ulong)lengths.Item2, decimalPartLength2);
			}

			// Set Text
			if (config.NumericFormat == PlotLabelConfig.NumericFormatMode.Decimal)
			{
				// Setup
				string format = "0.";

				if (config.PrecisionFormat == PlotLabelConfig.PrecisionFormatMode.Fixed)
					for (ulong i = 0; i < config.DecimalPlaces; i++)
						format += "0";
				else
					for (ulong i = 0; i < decimalPartLength; i++)
						format += "0";

				// Set
				for (int i = 0; i < positions.Length; i++)
				{
					double relPos = positions[i];

					// Label i pairs with positions[i]. The two lists have the same length because
					// positions was sized from the label count.
					labels[i].Text = relPos.ToString(format);
				}
			}
			else
			{
				// Setup
				string format = "0.";

				if (config.PrecisionFormat == PlotLabelConfig.PrecisionFormatMode.Fixed)
					for (ulong i = 0; i < config.DecimalPlaces; i++)
						format += "0";
				else
					for (ulong i = 0; i < decimalPartLength2; i++)
						format += "0";

				// Set
				for (int i = 0; i < positions.Length; i++)
				{
					double relPos = positions[i] / Function.Pow10(biggestE);

					labels[i].Text = relPos.ToString(format) + string.Format("e{0}", biggestE);
				}
			}
		}

		#endregion

		#region Callbacks

		/// <summary>
		/// Camera movement is the source of truth here: the range properties are copied from the
		/// camera, and then the labels are rebuilt.
		/// </summary>
		private void HandleCameraUpdated()
		{
			// The guard stops re-entry. Setting the range properties below raises their
			// ValueChanged handlers, which would push the ranges back into the camera and trigger
			// this again.
			if (this.UpdateGuard.TryEnter())
			{
				var rangeH = this.View.GetCameraRangeHorizontal();
				var rangeV = this.View.GetCameraRangeVertical();

				this.HorizontalRangeMin = rangeH.Min;
				this.HorizontalRangeMax = rangeH.Max;

				this.VerticalRangeMin = rangeV.Min;
				this.VerticalRangeMax = rangeV.Max;

				this.UpdateTicksAndLabels();

				this.UpdateGuard.Exit();
			}
		}

		/// <summary>
		/// After a resize the stored ranges are reapplied to the camera, so the visible data extent
		/// stays fixed rather than the zoom.
		/// </summary>
		private void HandleScreenResolutionChanged(object sender, ValueChangedArgs<Real2> e)
		{
			if (this.UpdateGuard.TryEnter())
			{
				this.View.SetCameraRangeHorizontal(new Range<double>(this.HorizontalRangeMin, this.HorizontalRangeMax));
				this.View.SetCameraRangeVertical(new Range<double>(this.VerticalRangeMin, this.VerticalRangeMax));

				this.UpdateTicksAndLabels();
				this.UpdateGuard.Exit();
			}
		}

		private void HandleHorizontalRangeMinChanged(object sender, ValueChangedArgs<double> e)
		{
			if (this.UpdateGuard.TryEnter())
			{
				// e.CurrentValue is used because this is the changed value, paired with the other
				// stored bound.
				this.View.SetCameraRangeHorizontal(new Range<double>(e.CurrentValue, this.HorizontalRangeMax));
				this.UpdateTicksAndLabels();
				this.UpdateGuard.Exit();
			}
		}

		private void HandleHorizontalRangeMaxChanged(object sender, ValueChangedArgs<double> e)
		{
			if (this.UpdateGuard.TryEnter())
			{
				this.View.SetCameraRangeHorizontal(new Range<double>(this.HorizontalRangeMin, e.CurrentValue));
				this.UpdateTicksAndLabels();
				this.UpdateGuard.Exit();
			}
		}

		private void HandleVerticalRangeMinChanged(object sender, ValueChangedArgs<double> e)
		{
			if (this.UpdateGuard.TryEnter())
			{
				this.View.SetCameraRangeVertical(new Range<double>(e.CurrentValue, this.VerticalRangeMax));
				this.UpdateTicksAndLabels();
				this.UpdateGuard.Exit();
			}
		}

		private void HandleVerticalRangeMaxChanged(object sender, ValueChangedArgs<double> e)
		{
			if (this.UpdateGuard.TryEnter())
			{
				this.View.SetCameraRangeVertical(new Range<double>(this.VerticalRangeMin, e.CurrentValue));
				this.UpdateTicksAndLabels();
				this.UpdateGuard.Exit();
			}
		}

		/// <summary>
		/// Shared by both axis properties. It rewrites both names each time, so any custom axis
		/// name is replaced whenever either axis changes.
		/// </summary>
		private void HandleAxisChanged(object sender, ValueChangedArgs<ulong> e)
		{
			this.HorizontalAxisName = this.HorizontalAxis.ToString();
			this.VerticalAxisName = this.VerticalAxis.ToString();
		}

		/// <summary>
		/// Moves ownership of the plot into this workspace and binds its axis properties to the
		/// view's. The previous plot is detached and unbound first, so it stops following this
		/// view.
		/// </summary>
		private void HandlePlotChanged(object sender, ValueChangedArgs<IEntity> e)
		{
			if (e.PreviousValue is CurvePlot prevCurvePlot)
			{
				prevCurvePlot.Parent = null;
				prevCurvePlot.HorizontalAxisProperty.Source = null;
				prevCurvePlot.VerticalAxisProperty.Source = null;
			}

			if (e.CurrentValue is CurvePlot curCurvePlot)
			{
				curCurvePlot.Parent = this.Workspace.Root;
				curCurvePlot.HorizontalAxisProperty.Source = this.HorizontalAxisProperty;
				curCurvePlot.VerticalAxisProperty.Source = this.VerticalAxisProperty;
			}
		}

		private void HandleGraticuleBaseSizeChanged(object sender, ValueChangedArgs<Real2> value)
		{
			if (this.UpdateGuard.TryEnter())
			{
				this.UpdateTicksAndLabels();
				this.UpdateGuard.Exit();
			}
		}

		private void HandleGraticuleSubdivisionChanged(object sender, ValueChangedArgs<ulong> value)
		{
			if (this.UpdateGuard.TryEnter())
			{
				this.UpdateTicksAndLabels();
				this.UpdateGuard.Exit();
			}
		}

		private void HandleDecimalPlacesChanged(object sender, ValueChangedArgs<ulong> value)
		{
			if (this.UpdateGuard.TryEnter())
			{
				this.UpdateTicksAndLabels();
				this.UpdateGuard.Exit();
			}
		}

		private void HandleDecimalPlacesExponentChanged(object sender, ValueChangedArgs<ulong> value)
		{
			if (this.UpdateGuard.TryEnter())
			{
				this.UpdateTicksAndLabels();
				this.UpdateGuard.Exit();
			}
		}

		private void HandleOffsetChanged(object sender, ValueChangedArgs<ulong> value)
		{
			if (this.UpdateGuard.TryEnter())
			{
				this.UpdateTicksAndLabels();
				this.UpdateGuard.Exit();
			}
		}

		private void HandleTextSizeChanged(object sender, ValueChangedArgs<ulong> value)
		{
			if (this.UpdateGuard.TryEnter())
			{
				this.UpdateTicksAndLabels();
				this.UpdateGuard.Exit();
			}
		}

		private void HandleTintChanged(object sender, ValueChangedArgs<Color> value)
		{
			if (this.UpdateGuard.TryEnter())
			{
				this.UpdateTicksAndLabels();
				this.UpdateGuard.Exit();
			}
		}

		private void HandleDisplayModeChanged(object sender, ValueChangedArgs<ulong> value)
		{
			if (this.UpdateGuard.TryEnter())
			{
				this.UpdateTicksAndLabels();
				this.UpdateGuard.Exit();
			}
		}

		private void HandleExponentSignPropertyChanged(object sender, ValueChangedArgs<ulong> value)
		{
			if (this.UpdateGuard.TryEnter())
			{
				this.UpdateTicksAndLabels();
				this.UpdateGuard.Exit();
			}
		}

		#endregion

		#region Input

		/// <summary>
		/// Occurs when a key is pressed.
		/// </summary>
		/// <param name="e">
		/// The event data.
		/// </param>
		protected override void OnKeyPressed(KeyboardEventArgs e)
		{
			base.OnKeyPressed(e);
		}

		/// <summary>
		/// Occurs when a key is held.
		/// </summary>
		/// <param name="e">
		/// The event data.
		/// </param>
		protected override void OnKeyHeld(KeyboardEventArgs e)
		{
			base.OnKeyHeld(e);
		}

		/// <summary>
		/// Occurs when a key is released.
		/// </summary>
		/// <param name="e">
		/// The event data.
		/// </param>
		protected override void OnKeyReleased(KeyboardEventArgs e)
		{
			base.OnKeyReleased(e);
		}

		/// <summary>
		/// Occurs when a mouse button is pressed.
		/// </summary>
		/// <param name="e">
		/// The event data.
		/// </param>
		protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
		{
			base.OnMouseButtonPressed(e);
		}

		/// <summary>
		/// Occurs when a mouse button is held.
		/// </summary>
		/// <param name="e">
		/// The event data.
		/// </param>
		protected override void OnMouseButtonHeld(MouseButtonEventArgs e)
		{
			base.OnMouseButtonHeld(e);
		}

		/// <summary>
		/// Occurs when a mouse button is released.
		/// </summary>
		/// <param name="e">
		/// The event data.
		/// </param>
		protected override void OnMouseButtonReleased(MouseButtonEventArgs e)
		{
			base.OnMouseButtonReleased(e);
		}

		/// <summary>
		/// Occurs when a mouse cursor moves.
		/// </summary>
		/// <param name="e">
		/// The event data.
		/// </param>
		protected override void OnMouseCursorMoved(MouseCursorEventArgs e)
		{
			base.OnMouseCursorMoved(e);
		}

		/// <summary>
		/// Occurs when a mouse wheel moves.
		/// </summary>
		/// <param name="e">
		/// The event data.
		/// </param>
		protected override void OnMouseWheelMoved(MouseWheelEventArgs e)
		{
			base.OnMouseWheelMoved(e);
		}

		#endregion

		#endregion

		#region Destructor and Finalizer

		/// <summary>
		/// Releases any unmanaged resources held by an instance of type <see cref="CurveView"/> when
		/// the object is finalized.
		/// </summary>
		~CurveView()
		{
			// Only reports finalization; there is nothing unmanaged to release here.
			Log.Report($"{typeof(CurveView)} finalized.");
		}

		#endregion
	}
}
