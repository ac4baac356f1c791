/*
 * Defines the abstract base for a solution that is computed on a workspace discretization and
 * shown as a colormapped surface. Subclasses supply the title, unit, field, state, gradient and
 * license flag, and implement OnUpdate and OnShow. The base builds the tint and isosurface
 * threshold properties and the Update and Show commands, and registers each as a feature. Update
 * checks the discretization before it hands off to OnUpdate, and Show makes this solution the
 * project's current one before it calls OnShow. ToggleFieldInspectorMode switches the clipping
 * volumes between an opaque, volume-mapped view and a translucent one.
 */
namespace Ixbera.Main.Analysis
{
	using Base;
	using Base.Binding;
	using Binding;
	using Data;
	using Engine;
	using Base.Async;
	using Base.Text;

	public abstract class SolutionBase : PresentableEntity
	{
		/// <summary>Solution title caption.</summary>
		public abstract string Title { get; }

		/// <summary>Solution value unit.</summary>
		public abstract string Unit { get; protected set; }

		/// <summary>Related analysis object.</summary>
		public abstract IWorkspaceDiscretization Discretization { get; }

		/// <summary>Underlaying scalar field for custom colormapping of surfaces.</summary>
		public abstract IDenseScalarField<double> Field { get; }

		/// <summary>Computation status of the solution.</summary>
		public abstract SolutionState State { get; set; }

		/// <summary>True if interpolation is enabled, false otherwise.</summary>
		public abstract bool Interpolation { get; }

		/// <summary>Current colormapping gradient for custom colormapping of surfaces.</summary>
		public abstract ITexture2d Gradient { get; }

		/// <summary>Gets a value indicating whether the current solution has a valid license.</summary>
		public abstract bool Licensed { get; }

		/// <summary>Owner project.</summary>
		public Project Project { get; }

		/// <summary>Owner view.</summary>
		public WorkspaceView View { get; }

		/// <summary>Surface tint property for the isosurface.</summary>
		public IPropertyColor TintProperty { get; }

		/// <summary>Surface tint for the custom colormapping of surfaces.</summary>
		public Color Tint { get => this.TintProperty.Value; set => this.TintProperty.Value = value; }

		/// <summary>Isosurface threshold property for the isosurface.</summary>
		public IPropertyReal IsosurfaceThresholdProperty { get; }

		/// <summary>Isosurface threshold for the custom colormapping of surfaces.</summary>
		public double IsosurfaceThreshold { get => this.IsosurfaceThresholdProperty.Value; set => this.IsosurfaceThresholdProperty.Value = value; }


		/// <summary>Update command.</summary>
		public ICommand UpdateCommand { get; }

		/// <summary>Show command.</summary>
		public ICommand ShowCommand { get; }

		/// <summary>Update the current solution.</summary>
		public CoroutineTask Update(bool quiet)
		{
			// An uninitialized discretization stops the update before OnUpdate runs. The failure
			// goes to the log when quiet is true and to a dialog otherwise, and the method returns
			// null, so callers must accept a null task.
			if(!this.Discretization.Initialized)
			{
				if(quiet)
				{
					Log.Failure("This operation requires a valid discretization.");
				}
				else
				{
					var dlg = new DialogFailure("This operation requires a valid discretization.");
					dlg.Open();
				}
				return null;
			}
			return this.OnUpdate(quiet);
		}
		protected abstract CoroutineTask OnUpdate(bool quiet);

		/// <summary>Set this solution as the currently shown one in the dummy object.</summary>
		public void Show()
		{
			// Clearing CurrentSolution first makes the second assignment a change from null, even
			// when this solution was already the current one.
			this.Project.Solution.CurrentSolution = null;
			this.Project.Solution.CurrentSolution = this;
			this.OnShow();
		}
		protected abstract void OnShow();

		/// <summary>
		/// DefaultGradient and ThicknessGradient are built from the same nine color stops. They are
		/// separate textures, so either one could be changed without affecting the other.
		/// </summary>
		public static ITexture2d DefaultGradient { get; } = TextureHelper.CreateColorGradient(new Color[] { new Color(255, 255, 239, 255), new Color(255, 255, 0, 255), new Color(255, 127, 0, 255), new Color(255, 0, 0, 255), new Color(191, 0, 63, 255), new Color(127, 0, 127, 255), new Color(95, 0, 127, 255), new Color(31, 0, 95, 255), new Color(0, 0, 63, 255) });
		public static ITexture2d ModulusGradient { get; } = TextureHelper.CreateColorGradient(new Color[] { Color.FromHSL(0.1666666666666667, 1.0, 0.90, 1.0), Color.FromHSL(0.1527777777777778, 1.0, 0.75, 1.0), Color.FromHSL(0.1250000000000000, 1.0, 0.65, 1.0), Color.FromHSL(0.0833333333333333, 1.0, 0.55, 1.0), Color.FromHSL(0.0416666666666667, 1.0, 0.45, 1.0), Color.FromHSL(0.0138888888888889, 1.0, 0.40, 1.0), Color.FromHSL(0.0000000000000000, 1.0, 0.35, 1.0), Color.FromHSL(0.0000000000000000, 1.0, 0.30, 1.0), Color.FromHSL(0.0000000000000000, 1.0, 0.25, 1.0), Color.FromHSL(0.0000000000000000, 1.0, 0.20, 1.0), Color.FromHSL(0.0000000000000000, 1.0, 0.15, 1.0), Color.FromHSL(0.0000000000000000, 1.0, 0.10, 1.0) });
		public static ITexture2d ThicknessGradient { get; } = TextureHelper.CreateColorGradient(new Color[] { new Color(255, 255, 239, 255), new Color(255, 255, 0, 255), new Color(255, 127, 0, 255), new Color(255, 0, 0, 255), new Color(191, 0, 63, 255), new Color(127, 0, 127, 255), new Color(95, 0, 127, 255), new Color(31, 0, 95, 255), new Color(0, 0, 63, 255) });
		/// <summary>
		/// Every stop but the last is the same red, so nearly the whole value range maps to one
		/// color and only the top end differs.
		/// </summary>
		public static ITexture2d UndercutsGradient { get; } = TextureHelper.CreateColorGradient(new Color[] { new Color(255, 0, 0, 255), new Color(255, 0, 0, 255), new Color(255, 0, 0, 255), new Color(255, 0, 0, 255), new Color(255, 0, 0, 255), new Color(255, 0, 0, 255), new Color(255, 0, 0, 255), new Color(0, 255, 255, 255) });
		/// <summary>
		/// Unlike the other gradients, DomainGradient has a public setter, so it can be replaced at
		/// runtime.
		/// </summary>
		public static ITexture2d DomainGradient { get; set; } = TextureHelper.CreateColorGradient(new Color[] { new Color(0, 0, 0, 255), new Color(255, 255, 255, 255) });

		/// <summary>
		/// Chains to the id constructor, so the properties and commands already exist before Name,
		/// Project, View and the context panel caption are set.
		/// </summary>
		public SolutionBase(Project project, WorkspaceView view) : this(UniqueId.CreateFromPRNG())
		{
			this.Name = this.Title;
			this.Project = project;
			this.View = view;
			this.ShowContextPanelCommand.Caption = this.Title;
		}

		public SolutionBase(UniqueId id) : base(id)
		{
			// The tint is hidden and read-only to the user. It is driven only through the Tint
			// setter, for example by UpdateTint.
			var tint = new PropertyColor
			{
				Caption = Format.Caption("Tint")
			};
			tint.Editable = false;
			tint.Visible = false;
			this.TintProperty = tint;
			this.AddFeature(this.TintProperty);

			var isothreshold = new PropertyReal
			{
				Caption = Format.Caption("IsosurfaceThreshold")
			};
			// The threshold is hidden but, unlike the tint, stays editable.
			isothreshold.Visible = false;
			this.IsosurfaceThresholdProperty = isothreshold;
			this.AddFeature(this.IsosurfaceThresholdProperty);

			var update = new Command
			{
				Caption = Format.Caption("Update"),
				Glyph = GlyphType.SolutionUpdateSmall,
				Action = () => Update(false)
			};
			this.UpdateCommand = update;
			this.AddFeature(this.UpdateCommand);

			var show = new Command
			{
				Caption = Format.Caption("Show"),
				Glyph = GlyphType.SolutionShowSmall,
				Action = this.Show
			};
			this.ShowCommand = show;
			this.AddFeature(this.ShowCommand);
		}

		/// <summary>
		/// Maps each of the three listed states to a fixed tint. Any other SolutionState value
		/// leaves the current tint unchanged.
		/// </summary>
		protected void UpdateTint()
		{
			switch(State)
			{
				case SolutionState.Uninitialized:
					this.Tint = new Color(208, 56, 48, 255);
					break;
				case SolutionState.Outdated:
					this.Tint = new Color(240, 184, 104, 255);
					break;
				case SolutionState.Ready:
					this.Tint = new Color(80, 176, 128, 255);
					break;
			}
		}

		public void ToggleFieldInspectorMode(bool value)
		{
			if(value)
			{
				// Enabling sets the clipping mode to Intersection and hides the model surface in
				// projection view. Disabling does not restore the previous clipping mode.
				this.View.Clipping.OperationMode = ClippingOperationMode.Intersection;
				this.Project.Solution.ModelSurface.GetSurfaceConfig(ViewMode.Projection).Visible = 0.0;

				// The volume entity may be null. In that case only the model surface visibility
				// changes.
				if(this.View.Clipping.VolumeEntity != null)
				{
					foreach(var child in this.View.Clipping.VolumeEntity.Children)
					{
						// The cast assumes every child is a ClippingEntity. A child of any other
						// type throws InvalidCastException.
						var clipping = (ClippingEntity)child;
						var config = clipping.GetSurfaceConfig(ViewMode.Projection);
						config.Blending = BlendingMode.Opaque;
						config.Mapping = MappingMode.Volume;
						config.Graticule = Logical.True;
					}
				}
			}
			else
			{
				// Reverses the enabled branch: it shows the model surface again and returns every
				// clipping child to translucent blending with no mapping and no graticule.
				this.Project.Solution.ModelSurface.GetSurfaceConfig(ViewMode.Projection).Visible = Logical.True;

				if(this.View.Clipping.VolumeEntity != null)
				{
					foreach(var child in this.View.Clipping.VolumeEntity.Children)
					{
						var clipping = (ClippingEntity)child;
						var config = clipping.GetSurfaceConfig(ViewMode.Projection);
						config.Blending = BlendingMode.Translucent;
						config.Mapping = MappingMode.None;
						config.Graticule = 0.0;
					}
				}
			}
		}
	}
}
