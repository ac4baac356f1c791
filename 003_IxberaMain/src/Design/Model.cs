/*
 * Base for a placed model: it owns model data created by the modeling kernel and a preview gizmo,
 * and it exposes position, rotation and scale properties. OnInitialize needs a ProjectWorkspace
 * among the dependencies and binds a chain of sources from the data's transform properties through
 * this model's properties to the gizmo's global transform. It also syncs names and tracks
 * modification. OnDestroy clears each of those bindings, destroys the gizmo and leaves Preview
 * null. Context menu commands forward to the current project's model list, and only the data and
 * the three transform properties are persisted.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;

using Ixbera.Main.Cascade;
using Ixbera.Main.Geometry;
using Ixbera.Main.Binding;
using Ixbera.Main.Modeling;

namespace Ixbera.Main.Design
{
	public abstract class Model : PresentableEntity
	{
		/// <summary>
		/// Null if the stored entity is not IModelData, because of the "as" cast.
		/// </summary>
		public IModelData Data => DataProperty.Value as IModelData;
		public ModelPreviewGizmo Preview { get => PreviewProperty.Value as ModelPreviewGizmo; set => PreviewProperty.Value = value; }
		/// <summary>
		/// Passed to the data NameSync in OnInitialize as its toggle, and true by default.
		/// </summary>
		public bool SynchronizeName { get => SynchronizeNameProperty.Boolean; set => SynchronizeNameProperty.Boolean = value; }
		public Real3 Position { get => PositionProperty.Value; set => PositionProperty.Value = value; }
		public Quaternion Rotation { get => RotationProperty.Value; set => RotationProperty.Value = value; }
		public Real3 Scale { get => ScaleProperty.Value; set => ScaleProperty.Value = value; }
		/// <summary>
		/// Starts true, and HandleDataChanged sets it true on every change of the data's modified
		/// flag. Nothing in this class sets it back to false.
		/// </summary>
		public bool Modified { get => ModifiedProperty.Boolean; set => ModifiedProperty.Boolean = value; }

		/// <summary>
		/// These exist only between OnInitialize and OnDestroy, and are disposed and nulled there.
		/// </summary>
		private NameSync DataNameSync { get; set; }
		private NameSync ContextMenuNameSync { get; set; }

		public IPropertyEntity DataProperty { get; }
		public IPropertyEntity PreviewProperty { get; }
		public IPropertyLogical SynchronizeNameProperty { get; }
		public IPropertyReal3 PositionProperty { get; }
		public IPropertyQuaternion RotationProperty { get; }
		public IPropertyReal3 ScaleProperty { get; }
		public IPropertyLogical ModifiedProperty { get; }

		public CommandMenu ContextMenu { get; }
		protected ICommand AdjustCameraCommand { get; }
		protected ICommand AdjustOrientationCommand { get; }
		protected ICommand MoveToLocatorCommand { get; }
		protected ICommand TranslateCommand { get; }
		protected ICommand CloneCommand { get; }
		protected ICommand BakeCommand { get; }
		protected ICommand InstantiateCommand { get; }
		protected ICommand RemoveCommand { get; }

		/// <summary>
		/// Preview is made visible even when there is no mesh to frame. The mesh bounds are moved
		/// into world space by the gizmo matrix, nothing happens unless the result is positive, and
		/// every workspace camera then gets the bounds scaled by 2 for an oblique view.
		/// </summary>
		public void AdjustCamera()
		{
			Preview.Visible = true;
			if(Preview.Mesh == null) return;

			var bounds = AlignedBox.Transformation(Preview.Mesh.Bounds, Preview.Transform.Matrix);

			if(!bounds.IsPositive) return;

			foreach(CameraEntity camera in Preview.Workspace.Cameras)
				camera.BeginAdjust(CameraViewDirection.Oblique, bounds * 2);
		}

		public void AdjustOrientation()
		{
			var orientationCorrection = new OrientationTool(Application.Instance.ProjectManager.CurrentData) { Model = this };
			orientationCorrection.ShowContextPanel();
		}

		/// <summary>
		/// Hue is picked to differ from the tints of the models already in the project. Every entry
		/// there must be a Model, or Cast throws InvalidCastException. With an empty list the hue
		/// is a random value in [0, 1). Saturation and value are fixed at 0.5 and advance at 1.
		/// </summary>
		public void CreateTintFromProject(Project project)
		{
			EntityList models = project.Data.Models;
			double hue = models.Count > 0 ? Color.FindDifferentHue(models.Cast<Model>().Select(m => m.Data.Tint)) : new System.Random().NextDouble();
			double saturation = 0.5;
			double value = 0.5;
			double advance = 1;

			Data.Tint = Color.FromHSL(hue, saturation, value, advance);
		}

		public void MoveToLocator()
		{
			Position = Preview.Workspace.Locator.Position;
		}

		public void Translate()
		{
			EditorTranslation editorTranslation = new EditorTranslation(PositionProperty, RotationProperty);
			editorTranslation.ShowContextPanel();
		}

		public void Clone()
		{
			// The single-item array lets the list's batch operation handle this model alone. It
			// acts on whatever project ProjectManager.CurrentData returns when called, as do Bake,
			// Instantiate and Remove.
			Application.Instance.ProjectManager.CurrentData.Models.Clone(new Model[] { this });
		}

		public void Bake()
		{
			Application.Instance.ProjectManager.CurrentData.Models.Bake(new Model[] { this });
		}

		public void Instantiate()
		{
			Application.Instance.ProjectManager.CurrentData.Models.Instantiate(new Model[] { this });
		}

		public void Remove()
		{
			Application.Instance.ProjectManager.CurrentData.Models.Remove(new Model[] { this });
		}

		/// <summary>
		/// The base is initialized first. ArgumentException is thrown when no ProjectWorkspace is
		/// among the dependencies, before any binding is made.
		/// </summary>
		protected override void OnInitialize(IReadOnlyEntityList dependencies)
		{
			base.OnInitialize(dependencies);

			ProjectWorkspace workspace = dependencies.Filter<ProjectWorkspace>().FirstOrDefault()
				?? throw new System.ArgumentException(
					$"{GetType()}.{nameof(OnInitialize)}: " +
					$"Missing dependency ({typeof(ProjectWorkspace)}).");

			// OnDestroy removes this subscription with the matching -=, and the two must stay
			// paired.
			Data.ModifiedProperty.ValueChanged += HandleDataChanged;

			// The data's transform properties become the sources of this model's properties, which
			// in turn feed the gizmo's global transform below.
			PositionProperty.Source = Data.TranslationProperty;
			RotationProperty.Source = Data.RotationProperty;
			ScaleProperty.Source = Data.ScaleProperty;

			Preview.Mesh = Data.Mesh;
			Preview.Parent = workspace.Gizmos;
			Preview.Transform.GlobalPositionProperty.Source = PositionProperty;
			Preview.Transform.GlobalRotationProperty.Source = RotationProperty;
			Preview.Transform.GlobalScaleProperty.Source = ScaleProperty;

			Preview.TintProperty.Source = Data.TintProperty;

			// The data name is set to this model's name before the NameSync is created, so both
			// start equal.
			Data.Name = Name;
			DataNameSync = new NameSync(this, Data, SynchronizeNameProperty);
			// The context menu takes its name from this model, and no toggle property is passed.
			ContextMenuNameSync = new NameSync(ContextMenu, this, null);
		}

		/// <summary>
		/// Name syncs and the data subscription go first, then every source set in OnInitialize is
		/// cleared, then the gizmo is destroyed before the base. Preview is null afterwards, so
		/// AdjustCamera, MoveToLocator and similar members must not run after destruction.
		/// </summary>
		protected override void OnDestroy()
		{
			DataNameSync.Dispose();
			DataNameSync = null;

			ContextMenuNameSync.Dispose();
			ContextMenuNameSync = null;

			Data.ModifiedProperty.ValueChanged -= HandleDataChanged;

			PositionProperty.Source = null;
			RotationProperty.Source = null;
			ScaleProperty.Source = null;

			Preview.Mesh = null;
			Preview.Parent = null;
			Preview.Transform.GlobalPositionProperty.Source = null;
			Preview.Transform.GlobalRotationProperty.Source = null;
			Preview.Transform.GlobalScaleProperty.Source = null;

			Preview.TintProperty.Source = null;

			Preview.Destroy();
			Preview = null;

			base.OnDestroy();
		}

		/// <summary>
		/// Delegates to source.CopyTo, so only the name and transform are copied, never Data. A
		/// null source throws ArgumentNullException.
		/// </summary>
		protected void CopyFrom(Model source)
		{
			if(source == null) throw new ArgumentNullException($"The source reference cannot be null.");
			source.CopyTo(this);
		}

		protected void CopyTo(Model target)
		{
			if(target == null) throw new ArgumentNullException($"The target reference cannot be null.");
			target.Name = Name;
			target.Position = Position;
			target.Rotation = Rotation;
			target.Scale = Scale;
		}

		public Model() : this(UniqueId.CreateFromPRNG()) { }

		/// <summary>
		/// Creates fresh model data through the kernel and a gizmo that references this model.
		/// Position defaults to zero, rotation to identity and scale to one.
		/// </summary>
		public Model(UniqueId id) : base(id)
		{
			AddFeature(DataProperty = new PropertyEntity
			{
				Value = Application.Instance.ModelingKernel.CreateModelData(),
				Caption = Format.Caption("Data"),
				Editable = false
			}, -1);

			// Visible false keeps the gizmo out of the displayed properties.
			AddFeature(PreviewProperty = new PropertyEntity
			{
				Value = new ModelPreviewGizmo(this),
				Caption = Format.Caption("Preview"),
				Editable = false,
				Visible = false
			}, -1);

			AddFeature(SynchronizeNameProperty = new PropertyLogical
			{
				Caption = Format.Caption("SynchronizeName"),
				Boolean = true
			}, -1);

			AddFeature(PositionProperty = new PropertyReal3
			{
				Value = Real3.Zero,
				Caption = Format.Caption("Position")
			}, -1);

			AddFeature(RotationProperty = new PropertyQuaternion
			{
				Value = Quaternion.Identity,
				Caption = Format.Caption("Rotation")
			}, -1);

			AddFeature(ScaleProperty = new PropertyReal3
			{
				Value = Real3.One,
				Caption = Format.Caption("Scale")
			}, -1);

			AddFeature(ModifiedProperty = new PropertyLogical
			{
				Caption = Format.Caption("Modified"),
				Editable = false,
				Visible = false,
				Boolean = true
			}, -1);

			// Context Menu
			ContextMenu = new CommandMenu();

			// These commands are added only to ContextMenu, not registered with AddFeature like
			// the properties.
			ContextMenu.AddCommand(AdjustCameraCommand = new Command
			{
				Caption = Format.Caption("AdjustCamera"),
				Glyph = GlyphType.CameraAdjust,
				Description = "Adjusts the workspace camera to this model.",
				Action = new CommandAction(AdjustCamera)
			});

			ContextMenu.AddCommand(AdjustOrientationCommand = new Command
			{
				Caption = Format.Caption("AdjustOrientation"),
				Glyph = GlyphType.ModelingOrientation,
				Description = "Opens the orientation tool for this model.",
				Action = new CommandAction(AdjustOrientation)
			});

			ContextMenu.AddCommand(TranslateCommand = new Command
			{
				Caption = Format.Caption("Translate"),
				Glyph = GlyphType.DesignModeTranslation,
				Description = "Opens the translation tool for this model.",
				Action = new CommandAction(Translate)
			});

			ContextMenu.AddCommand(MoveToLocatorCommand = new Command
			{
				Caption = Format.Caption("MoveToLocator"),
				Glyph = GlyphType.WorkspaceLocator,
				Description = "Translates this model to the current locator position.",
				Action = new CommandAction(MoveToLocator)
			});

			ContextMenu.AddCommand(CloneCommand = new Command
			{
				Caption = Format.Caption("Clone"),
				Description = "Duplicates this model.",
				Glyph = GlyphType.ItemDuplicate,
				Action = new CommandAction(Clone)
			});

			ContextMenu.AddCommand(BakeCommand = new Command
			{
				Caption = Format.Caption("Bake"),
				Description = "Creates an import model with the same shape and mesh as this model.",
				Glyph = GlyphType.ModelConverter,
				Action = new CommandAction(Bake)
			});

			ContextMenu.AddCommand(InstantiateCommand = new Command
			{
				Caption = Format.Caption("Instantiate"),
				Description = "Instantiates this model on a new origin in the layout.",
				Glyph = GlyphType.DesignCreateOrigin,
				Action = new CommandAction(Instantiate)
			});

			ContextMenu.AddCommand(RemoveCommand = new Command
			{
				Caption = Format.Caption("Remove"),
				Description = "Removes this model from the project.",
				Glyph = GlyphType.ItemRemove,
				Action = new CommandAction(Remove)
			});
		}

		protected override void OnInspectorOpen()
		{
			base.OnInspectorOpen();
		}

		protected override void OnInspectorClose()
		{
			base.OnInspectorClose();
		}

		/// <summary>
		/// The new value is ignored, so any change, including one to false, marks the model
		/// Modified.
		/// </summary>
		private void HandleDataChanged(object sender, ValueChangedArgs<Logical> e)
		{
			Modified = true;
		}

		/// <summary>
		/// Reads the same four properties, in the same order, that Serialize writes. Preview,
		/// SynchronizeName and Modified are not read, and entities that are not Model are ignored.
		/// </summary>
		[EntityDeserialization]
		public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
			if(entity is Model instance)
			{
				context.Deserialize(instance.DataProperty);
				context.Deserialize(instance.PositionProperty);
				context.Deserialize(instance.RotationProperty);
				context.Deserialize(instance.ScaleProperty);
			}
		}

		/// <summary>
		/// The order here must match Deserialize, or values would be read into the wrong
		/// properties.
		/// </summary>
		[Ixbera.Base.Data.Persistence.EntitySerialization]
		public static void Serialize(IEntitySerializationContext context, IEntity entity)
		{
			if(entity is Model instance)
			{
				context.Serialize(instance.DataProperty);
				context.Serialize(instance.PositionProperty);
				context.Serialize(instance.RotationProperty);
				context.Serialize(instance.ScaleProperty);
			}
		}
	}
}
