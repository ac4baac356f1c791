/*
 * Mirrors a WorkspaceView and its workspace into a native Viewport. Each RenderableEntity in the
 * workspace tree gets a ModelEntityObserver, and each CompositeMeshEntity gets a managed mesh, a
 * composite renderer and a CompositeEntityObserver. The entities under the clipping volume get
 * ModelEntityObservers of their own. Initialize runs after construction: it stores the view,
 * builds the scene through the Workspace and ClippingEntity setters, uploads the plot field and
 * the matcap and gradient textures, and pushes every config block to the viewport. The view's
 * property events and the workspace root's TreeChanged event then keep the viewport in step until
 * Destroy drops the subscriptions and the scene and plot state.
 */
using System.Collections.Generic;

using Ixbera.Main;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Engine
{
	using VO_RenderSystem = RenderSystem;

	public sealed class ViewObserver : IViewportObserver
	{
		private RenderSystem RenderSystem { get; }
		private readonly MeshManager _meshManager;
		private MeshManager MeshManager => _meshManager;

		private readonly Viewport _viewport;
		/// <summary>
		/// Null until Initialize and again after Destroy. UnsubscribeEvents and every event handler
		/// read the view's sub-objects through it.
		/// </summary>
		private WorkspaceView _workspaceView;
		private ProjectWorkspace _workspace;
		/// <summary>
		/// Root of the clipping volume. The observers for the ClippingEntity instances in its
		/// subtree are kept in Entities, next to the ordinary renderables.
		/// </summary>
		private WorkspaceEntity _clippingEntity;
		/// <summary>
		/// Observers keyed by entity Id, for tree renderables and clipping-subtree entities alike.
		/// Each one must be disposed when it leaves the dictionary.
		/// </summary>
		private Dictionary<UniqueId, ModelEntityObserver> _entities;
		/// <summary>
		/// Composite observers are kept apart because removing one also needs its mesh released
		/// from MeshManager and its renderer taken off the viewport.
		/// </summary>
		private Dictionary<UniqueId, CompositeEntityObserver> _compositeEntities;
		private IDenseScalarField<double> _plotValues;
		/// <summary>
		/// Texture with the same grid resolution as PlotValues. HandleFieldUpdate rewrites parts of
		/// it in place, so it must exist whenever DataChanged is subscribed.
		/// </summary>
		private Texture3D _texPlotValues;

		/// <summary>
		/// Assigning these three properties runs the matching Set method, which tears down the
		/// state for the old value before building it for the new one. The backing fields are
		/// written directly only inside those methods.
		/// </summary>
		private ProjectWorkspace Workspace { get => _workspace; set => SetWorkspace(value); }
		private WorkspaceEntity ClippingEntity { get => _clippingEntity; set => SetClippingEntity(value); }
		private IDenseScalarField<double> PlotValues { get => _plotValues; set => SetPlotValues(value); }
		private WorkspaceView WorkspaceView => _workspaceView;
		private Viewport NativeView => _viewport;
		private Dictionary<UniqueId, ModelEntityObserver> Entities => _entities;
		private Dictionary<UniqueId, CompositeEntityObserver> CompositeEntities => _compositeEntities;

		//
		// METHODS
		//  

		public void Initialize(WorkspaceView view)
		{
			// Must be stored before the Workspace setter runs, because the rebuild it triggers
			// reads WorkspaceView.Clipping.VolumeEntity.
			_workspaceView = view;

			Workspace = WorkspaceView.Workspace;
			// The rebuild above has already added observers for this volume's subtree. Setting the
			// same entity again removes and recreates them, still leaving one observer per
			// clipping entity.
			ClippingEntity = WorkspaceView.Clipping.VolumeEntity;
			// A data source that is not an IDenseScalarField<double>, null included, leaves
			// PlotValues as it was, so no plotting texture is bound on a fresh observer.
			if (WorkspaceView.Mapping.DataSource is IDenseScalarField<double> defscf)
				PlotValues = defscf;

			SubscribeEvents();

			if (WorkspaceView.Shading.MatcapTexture != null)
			{
				// A new GPU texture is created with the source's resolution and filled from it.
				// The same steps run again in HandleShadingChanged when the matcap is replaced.
				var tex = RenderSystem.CreateTexture2D(WorkspaceView.Shading.MatcapTexture.Resolution);
				tex.Update(WorkspaceView.Shading.MatcapTexture);
				NativeView.SetMatcapTexture(tex);
			}

			if (WorkspaceView.Mapping.ColorGradient != null)
			{
				var tex = RenderSystem.CreateTexture2D(WorkspaceView.Mapping.ColorGradient.Resolution);
				tex.Update(WorkspaceView.Mapping.ColorGradient);
				NativeView.SetPlottingColors(tex);
			}

			// Every config is pushed here whether or not the optional textures exist, so the
			// viewport starts from the view's current settings.
			NativeView.SetShadingConfig(WorkspaceView.Shading);
			NativeView.SetMappingConfig(WorkspaceView.Mapping);
			NativeView.SetPointerConfig(WorkspaceView.Pointer);
			NativeView.SetClippingConfig(WorkspaceView.Clipping);
			NativeView.SetGraticuleConfig(WorkspaceView.Graticule);
			NativeView.SetBackgroundConfig(WorkspaceView.Background);
			NativeView.SetPostProcessingConfig(WorkspaceView.PostProcessing);
			NativeView.SetBounds(WorkspaceView.Bounds);
		}

		public void Destroy()
		{
			// Runs first, while WorkspaceView is still set, because UnsubscribeEvents walks the
			// view's sub-objects.
			UnsubscribeEvents();

			// Through SetWorkspace this detaches TreeChanged and runs ClearEntities, which also
			// drops the clipping observers. That only happens when a workspace was set.
			Workspace = default;
			// Detaches DataChanged and unbinds the plotting texture from the viewport.
			PlotValues = default;
			_workspaceView = default;
		}

		private void AddEntity(WorkspaceEntity entity)
		{
			// The ClippingEntity test comes first: clipping entities get observers only through
			// SetClippingEntity, never from the tree. Entities matching none of the three types
			// are ignored.
			if (entity is Ixbera.Main.Engine.ClippingEntity)
				return;
			else if (entity is CompositeMeshEntity comp)
			{
				var mesh = MeshManager.AddMesh(comp.Mesh);
				var rend = RenderSystem.CreateCompositeRenderer(mesh);
				NativeView.AddCompositeRenderer(comp.Id, rend);
				// Indexer assignment replaces any observer already stored under the same Id. The
				// renderer is registered with the viewport under the same Id that RemoveEntity
				// later uses.
				CompositeEntities[comp.Id] = new CompositeEntityObserver(WorkspaceView, comp, rend);
			}
			else if (entity is RenderableEntity renderable)
			{
				// The observer receives the mesh manager, viewport and render system; any
				// per-entity rendering work happens inside that type.
				Entities[entity.Id] = new ModelEntityObserver(WorkspaceView, renderable, MeshManager, NativeView, RenderSystem);
			}
		}

		private void AddClippingEntity(WorkspaceEntity entity)
		{
			// Called for every node in the clipping subtree; only the ClippingEntity nodes among
			// them get an observer.
			if (entity is Ixbera.Main.Engine.ClippingEntity renderable)
			{
				Entities[entity.Id] = new ModelEntityObserver(WorkspaceView, renderable, MeshManager, NativeView, RenderSystem);
			}
		}

		private void RemoveEntity(WorkspaceEntity entity)
		{
			// The Dictionary indexer throws KeyNotFoundException when the Id is absent, so the
			// entity must have been added earlier. The observer is disposed before its entry is
			// removed.
			if (entity is RenderableEntity renderable)
			{
				Entities[renderable.Id].Dispose();
				Entities.Remove(renderable.Id);
			}
			else if (entity is CompositeMeshEntity comp)
			{
				// Undoes AddEntity's steps: the mesh leaves MeshManager, the renderer leaves the
				// viewport, and then the observer is disposed and dropped.
				MeshManager.RemoveMesh(comp.Mesh);
				NativeView.RemoveCompositeEntity(comp.Id);
				CompositeEntities[comp.Id].Dispose();
				CompositeEntities.Remove(comp.Id);
			}
		}

		private void RemoveClippingEntity(WorkspaceEntity entity)
		{
			if (entity is Ixbera.Main.Engine.ClippingEntity renderable)
			{
				// Same precondition as RemoveEntity: the Id must be present in Entities.
				Entities[renderable.Id].Dispose();
				Entities.Remove(renderable.Id);
			}
		}

		private void ClearEntities()
		{
			// Clearing the clipping volume first runs RemoveClippingEntity for its subtree, which
			// disposes their observers and removes them from Entities. The loop below then
			// disposes only the observers still left in the dictionary.
			ClippingEntity = default;

			// The dictionary is not modified inside the loop, since changing a Dictionary during
			// foreach throws InvalidOperationException. It is cleared once afterwards.
			foreach (var ent in Entities)
			{
				ent.Value.Dispose();
			}

			Entities.Clear();

			foreach (var entry in CompositeEntities)
			{
				// The observer's own Entity supplies the mesh and Id needed to undo what AddEntity
				// registered.
				var ent = entry.Value;
				var model = ent.Entity;
				MeshManager.RemoveMesh(model.Mesh);
				NativeView.RemoveCompositeEntity(model.Id);
				ent.Dispose();
			}

			CompositeEntities.Clear();
		}

		public void RebuildSceneGraph(ProjectWorkspace workspace)
		{
			// Also clears the clipping volume, which is why the next line sets it again.
			ClearEntities();

			// The clipping volume comes from the view, not from the workspace parameter.
			SetClippingEntity(WorkspaceView.Clipping.VolumeEntity);

			// Tree nodes that are clipping entities are skipped inside AddEntity, so they are not
			// observed twice.
			foreach (var entity in workspace.Tree)
			{
				AddEntity(entity);
			}
		}

		private void SetClippingEntity(WorkspaceEntity entity)
		{
			// Observers of the old volume's subtree are removed before the field changes, because
			// the loop reads the subtree through the property. With a null argument the volume is
			// cleared and nothing is added.
			if (ClippingEntity != default)
			{
				foreach (var entity_ in ClippingEntity.Subtree)
				{
					RemoveClippingEntity(entity_);
				}
			}

			_clippingEntity = entity;

			if (entity != default)
			{
				// After the assignment above, ClippingEntity is the new entity, so this walks the
				// new subtree.
				foreach (var entity_ in ClippingEntity.Subtree)
				{
					AddClippingEntity(entity_);
				}
			}
		}

		private void SetWorkspace(ProjectWorkspace workspace)
		{
			// The old root's TreeChanged is detached before the entities are cleared, so no tree
			// event reaches a half-cleared scene. A null workspace leaves the scene empty.
			if (Workspace != null)
			{
				Workspace.Root.TreeChanged -= HandleTreeChanged;

				ClearEntities();
			}

			_workspace = workspace;

			if (Workspace != null)
			{
				// Subscribed before the rebuild, so tree changes arriving afterwards add to or
				// remove from the rebuilt dictionaries.
				Workspace.Root.TreeChanged += HandleTreeChanged;

				RebuildSceneGraph(Workspace);
			}
		}

		private void SetPlotValues(IDenseScalarField<double> plotValues)
		{
			// The old field is detached and the viewport's plotting values are unbound before the
			// old texture reference is dropped.
			if (PlotValues != null)
			{
				PlotValues.DataChanged -= HandleFieldUpdate;
				NativeView.SetPlottingValues(null);
				_texPlotValues = default;
			}

			_plotValues = plotValues;

			if (PlotValues != null)
			{
				// The texture is created and fully uploaded (origin, GridResolution, origin)
				// before DataChanged is subscribed, so HandleFieldUpdate always finds
				// _texPlotValues set.
				_texPlotValues = RenderSystem.CreateTexture3D(PlotValues.GridResolution);
				_texPlotValues.Update(PlotValues, new Natural3(0, 0, 0), PlotValues.GridResolution, new Natural3(0, 0, 0));
				NativeView.SetPlottingValues(_texPlotValues);
				PlotValues.DataChanged += HandleFieldUpdate;
			}
		}

		//
		// EVENTS
		//

		private void HandleFieldUpdate(object sender, RegularFieldUpdateArgs e)
		{
			// The same guard opens every handler below: outside synchronous data-event mode, the
			// handler hands itself, its sender and its arguments to DataEvents.Defer and returns.
			// The viewport is touched only on a run where Synchronous is true.
			if (!Application.Instance.DataEvents.Synchronous)
			{
				Application.Instance.DataEvents.Defer<RegularFieldUpdateArgs>(HandleFieldUpdate, sender, e);
				return;
			}

			var plotValues = sender as IDenseScalarField<double>;
			// Only the changed block is uploaded, from the source region Range.Min to Range.Max to
			// the same offset in the texture. For example, a change with Min (4,0,0) and Max
			// (8,16,16) rewrites that block at offset (4,0,0) and leaves the rest untouched.
			_texPlotValues.Update(plotValues, e.Range.Min, e.Range.Max, e.Range.Min);
		}

		private void HandleTreeChanged(object sender, TreeChangedEventArgs e)
		{
			if (!Application.Instance.DataEvents.Synchronous)
			{
				Application.Instance.DataEvents.Defer<TreeChangedEventArgs>(HandleTreeChanged, sender, e);
				return;
			}

			// Only Attach and Detach actions are handled. Any other tree action is ignored.
			if (e.Action == TreeChangedAction.Attach)
			{
				AddEntity(e.Entity);
			}
			else if (e.Action == TreeChangedAction.Detach)
			{
				RemoveEntity(e.Entity);
			}
		}

		private void HandleBoundsChanged(object sender, ValueChangedArgs<AlignedBox> e)
		{
			if (!Application.Instance.DataEvents.Synchronous)
			{
				Application.Instance.DataEvents.Defer<ValueChangedArgs<AlignedBox>>(HandleBoundsChanged, sender, e);
				return;
			}

			// The new bounds come from the event arguments, not from the view.
			NativeView.SetBounds(e.CurrentValue);
		}

		private void HandleWorkspaceChanged(object sender, ValueChangedArgs<IEntity> e)
		{
			if (!Application.Instance.DataEvents.Synchronous)
			{
				Application.Instance.DataEvents.Defer<ValueChangedArgs<IEntity>>(HandleWorkspaceChanged, sender, e);
				return;
			}

			// Reads the workspace back from the view rather than from the event arguments. The
			// setter clears the old scene and rebuilds from the new workspace.
			Workspace = WorkspaceView.Workspace;
		}

		private void HandleShadingChanged(object sender, System.EventArgs e)
		{
			if (!Application.Instance.DataEvents.Synchronous)
			{
				Application.Instance.DataEvents.Defer<System.EventArgs>(HandleShadingChanged, sender, e);
				return;
			}

			// Among the shading properties, a ValueChangedArgs<ITexture2d> marks a matcap change,
			// which needs a new texture. The shading config is pushed for every shading event.
			if (e is ValueChangedArgs<ITexture2d> && WorkspaceView.Shading.MatcapTexture != null)
			{
				var tex = RenderSystem.CreateTexture2D(WorkspaceView.Shading.MatcapTexture.Resolution);
				tex.Update(WorkspaceView.Shading.MatcapTexture);
				NativeView.SetMatcapTexture(tex);
			}

			NativeView.SetShadingConfig(WorkspaceView.Shading);
		}

		private void HandleMappingChanged(object sender, System.EventArgs e)
		{
			if (!Application.Instance.DataEvents.Synchronous)
			{
				Application.Instance.DataEvents.Defer<System.EventArgs>(HandleMappingChanged, sender, e);
				return;
			}

			// The argument type picks the branch: a texture change uploads a new gradient, an
			// entity change swaps the data source, and any other mapping property pushes the
			// mapping config. Only that last branch calls SetMappingConfig.
			if (e is ValueChangedArgs<ITexture2d>)
			{
				if (WorkspaceView.Mapping.ColorGradient != null)
				{
					var tex = RenderSystem.CreateTexture2D(WorkspaceView.Mapping.ColorGradient.Resolution);
					tex.Update(WorkspaceView.Mapping.ColorGradient);
					NativeView.SetPlottingColors(tex);
				}
			}
			else if (e is ValueChangedArgs<IEntity>)
			{
				// The plot field is replaced only when the new source is an
				// IDenseScalarField<double>.
				if (WorkspaceView.Mapping.DataSource is IDenseScalarField<double> defscf)
					PlotValues = defscf;
			}
			else
			{
				NativeView.SetMappingConfig(WorkspaceView.Mapping);
			}
		}

		private void HandlePointerChanged(object sender, System.EventArgs e)
		{
			if (!Application.Instance.DataEvents.Synchronous)
			{
				Application.Instance.DataEvents.Defer<System.EventArgs>(HandlePointerChanged, sender, e);
				return;
			}

			NativeView.SetPointerConfig(WorkspaceView.Pointer);
		}

		private void HandleClippingEntityChanged(object sender, System.EventArgs e)
		{
			if (!Application.Instance.DataEvents.Synchronous)
			{
				Application.Instance.DataEvents.Defer<System.EventArgs>(HandleClippingEntityChanged, sender, e);
				return;
			}

			// The setter removes the old volume's observers and adds observers for the new
			// volume's subtree.
			ClippingEntity = WorkspaceView.Clipping.VolumeEntity;
		}

		private void HandleClippingConfigChanged(object sender, System.EventArgs e)
		{
			if (!Application.Instance.DataEvents.Synchronous)
			{
				Application.Instance.DataEvents.Defer<System.EventArgs>(HandleClippingConfigChanged, sender, e);
				return;
			}

			NativeView.SetClippingConfig(WorkspaceView.Clipping);
		}

		private void HandleGraticuleChanged(object sender, System.EventArgs e)
		{
			if (!Application.Instance.DataEvents.Synchronous)
			{
				Application.Instance.DataEvents.Defer<System.EventArgs>(HandleGraticuleChanged, sender, e);
				return;
			}

			NativeView.SetGraticuleConfig(WorkspaceView.Graticule);
		}

		private void HandlePlaneItemsChanged(object sender, ListItemsChangedArgs e)
		{
			if (!Application.Instance.DataEvents.Synchronous)
			{
				Application.Instance.DataEvents.Defer<ListItemsChangedArgs>(HandlePlaneItemsChanged, sender, e);
				return;
			}

			// Keeps the per-plane subscriptions matched to list membership. Items that are not
			// PlaneEntity are neither subscribed nor unsubscribed, but the projection is pushed
			// for every action.
			if (e.Action == ListItemsChangedAction.Insert)
			{
				if (e.Item is PlaneEntity plane)
				{
					SubscribePlaneEvents(plane);
				}
			}
			else if (e.Action == ListItemsChangedAction.Remove)
			{
				if (e.Item is PlaneEntity plane)
				{
					UnsubscribePlaneEvents(plane);
				}
			}

			NativeView.UpdatePlaneProjection(WorkspaceView.PlaneProjection);
		}

		private void HandlePlaneProjectionChanged(object sender, System.EventArgs e)
		{
			if (!Application.Instance.DataEvents.Synchronous)
			{
				Application.Instance.DataEvents.Defer<System.EventArgs>(HandlePlaneProjectionChanged, sender, e);
				return;
			}

			NativeView.UpdatePlaneProjection(WorkspaceView.PlaneProjection);
		}

		private void HandleBackgroundChanged(object sender, System.EventArgs e)
		{
			if (!Application.Instance.DataEvents.Synchronous)
			{
				Application.Instance.DataEvents.Defer<System.EventArgs>(HandleBackgroundChanged, sender, e);
				return;
			}

			NativeView.SetBackgroundConfig(WorkspaceView.Background);
		}

		private void HandlePostProcessingChanged(object sender, System.EventArgs e)
		{
			if (!Application.Instance.DataEvents.Synchronous)
			{
				Application.Instance.DataEvents.Defer<System.EventArgs>(HandlePostProcessingChanged, sender, e);
				return;
			}

			NativeView.SetPostProcessingConfig(WorkspaceView.PostProcessing);
		}

		private void SubscribeEvents()
		{
			// Each subscription here is paired with an unsubscription in UnsubscribeEvents using
			// the same handler. Adding a property means adding it to both lists, or the view keeps
			// calling into this observer after Destroy.
			WorkspaceView.WorkspaceProperty.ValueChanged += HandleWorkspaceChanged;
			WorkspaceView.Shading.MatcapTextureProperty.ValueChanged += HandleShadingChanged;
			WorkspaceView.Shading.MatcapBrightnessProperty.ValueChanged += HandleShadingChanged;
			WorkspaceView.Shading.LightingDirectionProperty.ValueChanged += HandleShadingChanged;
			WorkspaceView.Shading.AmbientColorProperty.ValueChanged += HandleShadingChanged;
			WorkspaceView.Shading.AmbientIntensityProperty.ValueChanged += HandleShadingChanged;
			WorkspaceView.Shading.DiffuseColorProperty.ValueChanged += HandleShadingChanged;
			WorkspaceView.Shading.DiffuseIntensityProperty.ValueChanged += HandleShadingChanged;
			WorkspaceView.Shading.SpecularColorProperty.ValueChanged += HandleShadingChanged;
			WorkspaceView.Shading.SpecularIntensityProperty.ValueChanged += HandleShadingChanged;
			WorkspaceView.Shading.SpecularHardnessProperty.ValueChanged += HandleShadingChanged;
			WorkspaceView.Mapping.EnabledProperty.ValueChanged += HandleMappingChanged;
			WorkspaceView.Mapping.InterpolateDataProperty.ValueChanged += HandleMappingChanged;
			WorkspaceView.Mapping.InterpolateColorProperty.ValueChanged += HandleMappingChanged;
			WorkspaceView.Mapping.LogarithmicScaleProperty.ValueChanged += HandleMappingChanged;
			WorkspaceView.Mapping.DataSourceProperty.ValueChanged += HandleMappingChanged;
			WorkspaceView.Mapping.ColorGradientProperty.ValueChanged += HandleMappingChanged;
			WorkspaceView.Mapping.MinValueProperty.ValueChanged += HandleMappingChanged;
			WorkspaceView.Mapping.MaxValueProperty.ValueChanged += HandleMappingChanged;
			WorkspaceView.Pointer.EnabledProperty.ValueChanged += HandlePointerChanged;
			WorkspaceView.Pointer.TintProperty.ValueChanged += HandlePointerChanged;
			WorkspaceView.Pointer.PositionProperty.ValueChanged += HandlePointerChanged;
			WorkspaceView.Pointer.RadiusProperty.ValueChanged += HandlePointerChanged;
			WorkspaceView.Clipping.VolumeEntityProperty.ValueChanged += HandleClippingEntityChanged;
			WorkspaceView.Clipping.OperationModeProperty.ValueChanged += HandleClippingConfigChanged;
			WorkspaceView.Clipping.ColorationModeProperty.ValueChanged += HandleClippingConfigChanged;
			WorkspaceView.Clipping.ShowVolumeProperty.ValueChanged += HandleClippingConfigChanged;
			WorkspaceView.Clipping.PreserveShellProperty.ValueChanged += HandleClippingConfigChanged;
			WorkspaceView.Clipping.SectionTintProperty.ValueChanged += HandleClippingConfigChanged;
			WorkspaceView.Clipping.ShellOpacityProperty.ValueChanged += HandleClippingConfigChanged;
			WorkspaceView.Graticule.EnableProjectionProperty.ValueChanged += HandleGraticuleChanged;
			WorkspaceView.Graticule.EnableBackgroundProperty.ValueChanged += HandleGraticuleChanged;
			WorkspaceView.Graticule.ColorizePlanesProperty.ValueChanged += HandleGraticuleChanged;
			WorkspaceView.Graticule.FadeoutMarginProperty.ValueChanged += HandleGraticuleChanged;
			WorkspaceView.Graticule.BoundsProperty.ValueChanged += HandleGraticuleChanged;
			WorkspaceView.Graticule.SubdivisionsProperty.ValueChanged += HandleGraticuleChanged;
			WorkspaceView.Graticule.BaseSizeProperty.ValueChanged += HandleGraticuleChanged;
			WorkspaceView.Graticule.LineWidthProperty.ValueChanged += HandleGraticuleChanged;
			WorkspaceView.Graticule.OffsetProperty.ValueChanged += HandleGraticuleChanged;
			WorkspaceView.Graticule.TintProperty.ValueChanged += HandleGraticuleChanged;
			WorkspaceView.Graticule.EnableAntiAliasingProperty.ValueChanged += HandleGraticuleChanged;
			WorkspaceView.BoundsProperty.ValueChanged += HandleBoundsChanged;
			WorkspaceView.PlaneProjection.EnabledProperty.ValueChanged += HandlePlaneProjectionChanged;
			WorkspaceView.PlaneProjection.PlaneList.ItemsChanged += HandlePlaneItemsChanged;
			// Planes already in the list are subscribed here; planes inserted later are subscribed
			// by HandlePlaneItemsChanged.
			foreach (var plane in WorkspaceView.PlaneProjection.Planes)
			{
				SubscribePlaneEvents(plane);
			}
			WorkspaceView.Background.EnabledProperty.ValueChanged += HandleBackgroundChanged;
			WorkspaceView.Background.TopLeftColorProperty.ValueChanged += HandleBackgroundChanged;
			WorkspaceView.Background.TopRightColorProperty.ValueChanged += HandleBackgroundChanged;
			WorkspaceView.Background.BottomLeftColorProperty.ValueChanged += HandleBackgroundChanged;
			WorkspaceView.Background.BottomRightColorProperty.ValueChanged += HandleBackgroundChanged;
			WorkspaceView.Background.DitheringProperty.ValueChanged += HandleBackgroundChanged;
			WorkspaceView.PostProcessing.BrightnessProperty.ValueChanged += HandlePostProcessingChanged;
			WorkspaceView.PostProcessing.ContrastProperty.ValueChanged += HandlePostProcessingChanged;
			WorkspaceView.PostProcessing.GammaProperty.ValueChanged += HandlePostProcessingChanged;
			WorkspaceView.PostProcessing.AntiAliasingProperty.ValueChanged += HandlePostProcessingChanged;
			WorkspaceView.PostProcessing.NoiseEffectProperty.ValueChanged += HandlePostProcessingChanged;
			WorkspaceView.PostProcessing.OutlineTintProperty.ValueChanged += HandlePostProcessingChanged;
			WorkspaceView.PostProcessing.OutlineWidthProperty.ValueChanged += HandlePostProcessingChanged;
			WorkspaceView.PostProcessing.OutlineFadeoutMarginProperty.ValueChanged += HandlePostProcessingChanged;
		}

		private void UnsubscribeEvents()
		{
			WorkspaceView.WorkspaceProperty.ValueChanged -= HandleWorkspaceChanged;
			WorkspaceView.Shading.MatcapTextureProperty.ValueChanged -= HandleShadingChanged;
			WorkspaceView.Shading.MatcapBrightnessProperty.ValueChanged -= HandleShadingChanged;
			WorkspaceView.Shading.LightingDirectionProperty.ValueChanged -= HandleShadingChanged;
			WorkspaceView.Shading.AmbientColorProperty.ValueChanged -= HandleShadingChanged;
			WorkspaceView.Shading.AmbientIntensityProperty.ValueChanged -= HandleShadingChanged;
			WorkspaceView.Shading.DiffuseColorProperty.ValueChanged -= HandleShadingChanged;
			WorkspaceView.Shading.DiffuseIntensityProperty.ValueChanged -= HandleShadingChanged;
			WorkspaceView.Shading.SpecularColorProperty.ValueChanged -= HandleShadingChanged;
			WorkspaceView.Shading.SpecularIntensityProperty.ValueChanged -= HandleShadingChanged;
			WorkspaceView.Shading.SpecularHardnessProperty.ValueChanged -= HandleShadingChanged;
			WorkspaceView.Mapping.EnabledProperty.ValueChanged -= HandleMappingChanged;
			WorkspaceView.Mapping.InterpolateDataProperty.ValueChanged -= HandleMappingChanged;
			WorkspaceView.Mapping.InterpolateColorProperty.ValueChanged -= HandleMappingChanged;
			WorkspaceView.Mapping.LogarithmicScaleProperty.ValueChanged -= HandleMappingChanged;
			WorkspaceView.Mapping.DataSourceProperty.ValueChanged -= HandleMappingChanged;
			WorkspaceView.Mapping.ColorGradientProperty.ValueChanged -= HandleMappingChanged;
			WorkspaceView.Mapping.MinValueProperty.ValueChanged -= HandleMappingChanged;
			WorkspaceView.Mapping.MaxValueProperty.ValueChanged -= HandleMappingChanged;
			WorkspaceView.Pointer.EnabledProperty.ValueChanged -= HandlePointerChanged;
			WorkspaceView.Pointer.TintProperty.ValueChanged -= HandlePointerChanged;
			WorkspaceView.Pointer.PositionProperty.ValueChanged -= HandlePointerChanged;
			WorkspaceView.Pointer.RadiusProperty.ValueChanged -= HandlePointerChanged;
			WorkspaceView.Clipping.VolumeEntityProperty.ValueChanged -= HandleClippingEntityChanged;
			WorkspaceView.Clipping.OperationModeProperty.ValueChanged -= HandleClippingConfigChanged;
			WorkspaceView.Clipping.ColorationModeProperty.ValueChanged -= HandleClippingConfigChanged;
			WorkspaceView.Clipping.ShowVolumeProperty.ValueChanged -= HandleClippingConfigChanged;
			WorkspaceView.Clipping.PreserveShellProperty.ValueChanged -= HandleClippingConfigChanged;
			WorkspaceView.Clipping.SectionTintProperty.ValueChanged -= HandleClippingConfigChanged;
			WorkspaceView.Clipping.ShellOpacityProperty.ValueChanged -= HandleClippingConfigChanged;
			WorkspaceView.Graticule.EnableProjectionProperty.ValueChanged -= HandleGraticuleChanged;
			WorkspaceView.Graticule.EnableBackgroundProperty.ValueChanged -= HandleGraticuleChanged;
			WorkspaceView.Graticule.ColorizePlanesProperty.ValueChanged -= HandleGraticuleChanged;
			WorkspaceView.Graticule.FadeoutMarginProperty.ValueChanged -= HandleGraticuleChanged;
			WorkspaceView.Graticule.BoundsProperty.ValueChanged -= HandleGraticuleChanged;
			WorkspaceView.Graticule.SubdivisionsProperty.ValueChanged -= HandleGraticuleChanged;
			WorkspaceView.Graticule.BaseSizeProperty.ValueChanged -= HandleGraticuleChanged;
			WorkspaceView.Graticule.LineWidthProperty.ValueChanged -= HandleGraticuleChanged;
			WorkspaceView.Graticule.OffsetProperty.ValueChanged -= HandleGraticuleChanged;
			WorkspaceView.Graticule.TintProperty.ValueChanged -= HandleGraticuleChanged;
			WorkspaceView.Graticule.EnableAntiAliasingProperty.ValueChanged -= HandleGraticuleChanged;
			WorkspaceView.BoundsProperty.ValueChanged -= HandleBoundsChanged;
			WorkspaceView.PlaneProjection.EnabledProperty.ValueChanged -= HandlePlaneProjectionChanged;
			WorkspaceView.PlaneProjection.PlaneList.ItemsChanged -= HandlePlaneItemsChanged;
			// Unsubscribes the planes in the list at the time of Destroy; planes removed earlier
			// were unsubscribed by HandlePlaneItemsChanged.
			foreach (var plane in WorkspaceView.PlaneProjection.Planes)
			{
				UnsubscribePlaneEvents(plane);
			}
			WorkspaceView.Background.EnabledProperty.ValueChanged -= HandleBackgroundChanged;
			WorkspaceView.Background.TopLeftColorProperty.ValueChanged -= HandleBackgroundChanged;
			WorkspaceView.Background.TopRightColorProperty.ValueChanged -= HandleBackgroundChanged;
			WorkspaceView.Background.BottomLeftColorProperty.ValueChanged -= HandleBackgroundChanged;
			WorkspaceView.Background.BottomRightColorProperty.ValueChanged -= HandleBackgroundChanged;
			WorkspaceView.Background.DitheringProperty.ValueChanged -= HandleBackgroundChanged;
			WorkspaceView.PostProcessing.BrightnessProperty.ValueChanged -= HandlePostProcessingChanged;
			WorkspaceView.PostProcessing.ContrastProperty.ValueChanged -= HandlePostProcessingChanged;
			WorkspaceView.PostProcessing.GammaProperty.ValueChanged -= HandlePostProcessingChanged;
			WorkspaceView.PostProcessing.AntiAliasingProperty.ValueChanged -= HandlePostProcessingChanged;
			WorkspaceView.PostProcessing.NoiseEffectProperty.ValueChanged -= HandlePostProcessingChanged;
			WorkspaceView.PostProcessing.OutlineTintProperty.ValueChanged -= HandlePostProcessingChanged;
			WorkspaceView.PostProcessing.OutlineWidthProperty.ValueChanged -= HandlePostProcessingChanged;
			WorkspaceView.PostProcessing.OutlineFadeoutMarginProperty.ValueChanged -= HandlePostProcessingChanged;
		}

		private void SubscribePlaneEvents(PlaneEntity plane)
		{
			// Each of the five plane properties triggers a full plane-projection push to the
			// viewport.
			if (plane != null)
			{
				plane.NormalProperty.ValueChanged += HandlePlaneProjectionChanged;
				plane.SupportProperty.ValueChanged += HandlePlaneProjectionChanged;
				plane.ThicknessProperty.ValueChanged += HandlePlaneProjectionChanged;
				plane.TintProperty.ValueChanged += HandlePlaneProjectionChanged;
				plane.VisibleProperty.ValueChanged += HandlePlaneProjectionChanged;
			}
		}

		private void UnsubscribePlaneEvents(PlaneEntity plane)
		{
			if (plane != null)
			{
				plane.NormalProperty.ValueChanged -= HandlePlaneProjectionChanged;
				plane.SupportProperty.ValueChanged -= HandlePlaneProjectionChanged;
				plane.ThicknessProperty.ValueChanged -= HandlePlaneProjectionChanged;
				plane.TintProperty.ValueChanged -= HandlePlaneProjectionChanged;
				plane.VisibleProperty.ValueChanged -= HandlePlaneProjectionChanged;
			}
		}

		//
		// LIFETIME
		//

		public ViewObserver(VO_RenderSystem renderSystem, MeshManager meshManager, Viewport viewport)
		{
			// The dictionaries are created here, so the add, remove and clear paths can run as
			// soon as Initialize sets the workspace.
			RenderSystem = renderSystem;
			_meshManager = meshManager;
			_viewport = viewport;
			_entities = new Dictionary<UniqueId, ModelEntityObserver>();
			_compositeEntities = new Dictionary<UniqueId, CompositeEntityObserver>();
		}

		~ViewObserver()
		{
			// Only writes a log line; it releases nothing. Teardown is the job of Destroy.
			Log.Report("ViewObserver finalized.");
		}
	}
}
