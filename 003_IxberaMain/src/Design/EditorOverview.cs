/*
 * Presents the volumes in cm³, weights in kg and casting yield in % of the designed casting system
 * as an editor whose menu toggle opens a menu dialog with the editor itself as context. The
 * constructor creates eleven real-valued properties marked non-editable and six fixed text labels,
 * all registered through AddFeature. The double-typed members only forward to those property
 * objects, which hold the values. Nothing here computes the figures; they have to be written from
 * outside, through the setters or the property objects. Entering the editor switches every view of
 * the user interface to design mode and shows the models.
 */
using Ixbera.Base.Binding;
using Ixbera.Main.Binding;
using Ixbera.Main.Graphics;
using Ixbera.Main.Input;
using System;
using Ixbera.Base.Text;
namespace Ixbera.Main.Design
{
	/// <summary>
	/// Interface to view the volumes, weights and casting yield of the designed casting system
	/// </summary>
	public class EditorOverview : EditorBase, IMenuContext
	{
		/// <summary>
		/// Read once by the constructor and copied into the menu toggle's description.
		/// </summary>
		public string Description => "Overview with regard to the dimensions of the designed casting system.";
		public ICommandToggle MenuToggle { get; }

		/// <summary>
		/// Each double member reads and writes the Value of its matching property object and keeps
		/// no field of its own, so setting PartVolume and setting PartVolumeProperty.Value are the
		/// same change. The getters rely on the constructor having assigned the property objects.
		/// </summary>
		public double BoundingBoxVolume { get => BoundingBoxVolumeProperty.Value; set => BoundingBoxVolumeProperty.Value = value; }
		public double MoldVolume { get => MoldVolumeProperty.Value; set => MoldVolumeProperty.Value = value; }
		public double PartVolume { get => PartVolumeProperty.Value; set => PartVolumeProperty.Value = value; }
		public double CirculationVolume { get => CirculationVolumeProperty.Value; set => CirculationVolumeProperty.Value = value; }
		public double TotalCavityVolume { get => TotalCavityVolumeProperty.Value; set => TotalCavityVolumeProperty.Value = value; }
		public double BoundingBoxWeight { get => BoundingBoxWeightProperty.Value; set => BoundingBoxWeightProperty.Value = value; }
		public double MoldWeight { get => MoldWeightProperty.Value; set => MoldWeightProperty.Value = value; }
		public double PartWeight { get => PartWeightProperty.Value; set => PartWeightProperty.Value = value; }
		public double CirculationWeight { get => CirculationWeightProperty.Value; set => CirculationWeightProperty.Value = value; }
		public double TotalCavityWeight { get => TotalCavityWeightProperty.Value; set => TotalCavityWeightProperty.Value = value; }
		public double CastingYield { get => CastingYieldProperty.Value; set => CastingYieldProperty.Value = value; }

		/// <summary>
		/// Get-only, so each is assigned once in the constructor from what AddFeature returns.
		/// Volumes carry the unit cm³, weights kg and the yield %, and all are created with
		/// Editable set to false.
		/// </summary>
		public IPropertyReal BoundingBoxVolumeProperty { get; }
		public IPropertyReal MoldVolumeProperty { get; }
		public IPropertyReal PartVolumeProperty { get; }
		public IPropertyReal CirculationVolumeProperty { get; }
		public IPropertyReal TotalCavityVolumeProperty { get; }
		public IPropertyReal BoundingBoxWeightProperty { get; }
		public IPropertyReal MoldWeightProperty { get; }
		public IPropertyReal PartWeightProperty { get; }
		public IPropertyReal CirculationWeightProperty { get; }
		public IPropertyReal TotalCavityWeightProperty { get; }
		/// <summary>
		/// Fixed label strings, one per group of figures: Bounding Box, Mold, Part, Circulation,
		/// Total Cavity and Casting Yield. Their Value is set once at construction, and they are
		/// also marked non-editable.
		/// </summary>
		public PropertyStaticText BoundingBoxTextProperty { get; }
		public PropertyStaticText MoldTextProperty { get; }
		public PropertyStaticText PartTextProperty { get; }
		public PropertyStaticText CirculationTextProperty { get; }
		public PropertyStaticText TotalCavityTextProperty { get; }
		public PropertyStaticText CastingYieldTextProperty { get; }
		public IPropertyReal CastingYieldProperty { get; }
protected override string GetCaption() => "Overview";

		/// <summary>
		/// The frame and input overrides from here through OnMouseWheelMoved only call the base
		/// implementation, so this editor adds no drawing or input handling of its own.
		/// </summary>
		protected override void OnFrameArrange(FrameArrangeEventArgs e)
		{
			base.OnFrameArrange(e);
		}

		protected override void OnFrameRender(FrameRenderEventArgs e)
		{
			base.OnFrameRender(e);
		}
		protected override void OnKeyPressed(KeyboardEventArgs e)
		{
			base.OnKeyPressed(e);
		}
		protected override void OnKeyHeld(KeyboardEventArgs e)
		{
			base.OnKeyHeld(e);
		}
		protected override void OnKeyReleased(KeyboardEventArgs e)
		{
			base.OnKeyReleased(e);
		}
		protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
		{
			base.OnMouseButtonPressed(e);
		}
		protected override void OnMouseButtonHeld(MouseButtonEventArgs e)
		{
			base.OnMouseButtonHeld(e);
		}
		protected override void OnMouseButtonReleased(MouseButtonEventArgs e)
		{
			base.OnMouseButtonReleased(e);
		}
		protected override void OnMouseCursorMoved(MouseCursorEventArgs e)
		{
			base.OnMouseCursorMoved(e);
		}
		protected override void OnMouseWheelMoved(MouseWheelEventArgs e)
		{
			base.OnMouseWheelMoved(e);
		}

		/// <summary>
		/// The base runs first, then every view listed by the user interface is put into design
		/// mode. The model display is only requested when the project's view menu is a ViewMenu; a
		/// null or different menu fails the pattern match and the call is skipped.
		/// </summary>
		protected override void OnEnter()
		{
			base.OnEnter();
			foreach (var view in Application.Instance.UserInterface.Views)
				view.Mode = ViewMode.Design;
			if (Project.ViewMenu is ViewMenu vm)
				vm.ShowModels();
		}
		protected override void OnExit()
		{
			base.OnExit();
		}
		protected override void OnShow()
		{
			base.OnShow();
		}
		protected override void OnHide()
		{
			base.OnHide();
		}

		/// <summary>
		/// Builds the toggle first, then the five volumes, the five weights, the six labels and
		/// finally the yield, each passed through AddFeature. The toggle's Caption and Description
		/// are read at this point, so it takes whatever caption the base reports during
		/// construction.
		/// </summary>
		public EditorOverview(Project project) : base(project)
		{
			MenuToggle = AddFeature(new CommandToggle
			{
				Caption = Caption,
				Description = Description,
				Glyph = GlyphType.DesignEditorOverview,
				Action = () => Application.Instance.UserInterface.ShowMenuDialog(this)
				
			});
			// BoundingBoxVolume
			BoundingBoxVolumeProperty = AddFeature(new PropertyReal
			{
				Caption = Format.Caption("BoundingBoxVolume"),
				Unit = "cm³",
				Editable = false
			});

			// MoldVolume
			MoldVolumeProperty = AddFeature(new PropertyReal
			{
				Caption = Format.Caption("MoldVolume"),
				Unit = "cm³",
				Editable = false
			});

			// PartVolume
			PartVolumeProperty = AddFeature(new PropertyReal
			{
				Caption = Format.Caption("PartVolume"),
				Unit = "cm³",
				Editable = false
			});

			// CirculationVolume
			CirculationVolumeProperty = AddFeature(new PropertyReal
			{
				Caption = Format.Caption("CirculationVolume"),
				Unit = "cm³",
				Editable = false
			});

			// TotalCavityVolume
			TotalCavityVolumeProperty = AddFeature(new PropertyReal
			{
				Caption = Format.Caption("TotalCavityVolume"),
				Unit = "cm³",
				Editable = false
			});

			// BoundingBoxWeight
			BoundingBoxWeightProperty = AddFeature(new PropertyReal
			{
				Caption = Format.Caption("BoundingBoxWeight"),
				Unit = "kg",
				Editable = false
			});

			// MoldWeight
			MoldWeightProperty = AddFeature(new PropertyReal
			{
				Caption = Format.Caption("MoldWeight"),
				Unit = "kg",
				Editable = false
			});

			// PartWeight
			PartWeightProperty = AddFeature(new PropertyReal
			{
				Caption = Format.Caption("PartWeight"),
				Unit = "kg",
				Editable = false
			});

			// CirculationWeight
			CirculationWeightProperty = AddFeature(new PropertyReal
			{
				Caption = Format.Caption("CirculationWeight"),
				Unit = "kg",
				Editable = false
			});

			// TotalCavityWeight
			TotalCavityWeightProperty = AddFeature(new PropertyReal
			{
				Caption = Format.Caption("TotalCavityWeight"),
				Unit = "kg",
				Editable = false
			});

			// BoundingBoxTextProperty
			BoundingBoxTextProperty = AddFeature(new PropertyStaticText()
			{
				Editable = false,
				Value = "Bounding Box"
			});

			// MoldTextProperty
			MoldTextProperty = AddFeature(new PropertyStaticText()
			{
				Editable = false,
				Value = "Mold"
			});
			
			// PartTextProperty
			PartTextProperty = AddFeature(new PropertyStaticText()
			{
				Editable = false,
				Value = "Part"
			});

			// CirculationTextProperty
			CirculationTextProperty = AddFeature(new PropertyStaticText()
			{
				Editable = false,
				Value = "Circulation"
			});

			// TotalCavityTextProperty
			TotalCavityTextProperty = AddFeature(new PropertyStaticText()
			{
				Editable = false,
				Value = "Total Cavity"
			});

			// CastingYieldTextProperty
			CastingYieldTextProperty = AddFeature(new PropertyStaticText()
			{
				Editable = false,
				Value = "Casting Yield"
			});

			// CastingYieldProperty
			CastingYieldProperty = AddFeature(new PropertyReal
			{
				Caption = Format.Caption("CastingYield"),
				Unit = "%",
				Editable = false
			});
		}

		/// <summary>
		/// Opens the same menu dialog as the toggle's action, with this editor as the menu context.
		/// </summary>
		private void ShowMenu()
		{
			Application.Instance.UserInterface.ShowMenuDialog(this);
		}
	}
}
