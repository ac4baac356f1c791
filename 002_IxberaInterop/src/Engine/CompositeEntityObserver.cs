/*
 * Keeps a native composite-entity renderer in step with a mesh entity and with the workspace view
 * that selects which surface and wireframe configuration applies. The constructor first pushes
 * every mesh block, the transform matrix and the current mode's configs to the renderer. It then
 * subscribes to changes of block data, the transform, the view mode and each property of the two
 * active configs. Each handler either defers itself through the application's data-event queue
 * when events are not synchronous, or resends the affected state to the renderer. _subscribedMode
 * records which mode's configs carry the property handlers, and Dispose clears the entity so that
 * later deferred handlers return early.
 */
using System;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;
using Ixbera.Main;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;

namespace Ixbera.Interop.Engine
{
    /// <summary>
    /// Observes a <see cref="CompositeMeshEntity"/> (and the current <see cref="WorkspaceView"/>)
    /// and synchronizes the associated <see cref="CompositeEntityRenderer"/> accordingly.
    /// </summary>
    internal sealed class CompositeEntityObserver : IDisposable
    {
        #region Members

        /// <summary>
        /// Backing store for the <see cref="Entity"/> property.
        /// </summary>
        private CompositeMeshEntity _entity;

        /// <summary>
        /// Backing store for the <see cref="Renderer"/> property.
        /// </summary>
        private CompositeEntityRenderer _renderer;

        /// <summary>
        /// Backing store for the <see cref="View"/> property.
        /// </summary>
        private WorkspaceView _view;

        /// <summary>
        /// The view mode whose configs currently carry the config handlers.
        /// </summary>
        private ViewMode _subscribedMode;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the <see cref="CompositeMeshEntity"/> object.
        /// </summary>
        public CompositeMeshEntity Entity => _entity;

        /// <summary>
        /// Gets the <see cref="CompositeEntityRenderer"/> object.
        /// </summary>
        private CompositeEntityRenderer Renderer => _renderer;

        /// <summary>
        /// Gets the <see cref="WorkspaceView"/> object.
        /// </summary>
        private WorkspaceView View => _view;

        #endregion

        #region Methods

        /// <summary>
        /// Detaches all event handlers and releases any related object.
        /// </summary>
        public void Dispose()
        {
            // Unsubscribing has to run before the fields are cleared, because UnsubscribeEvents
            // reads Entity and View to reach the event sources.
            UnsubscribeEvents();

            // A null _entity is what each handler tests for, so calls deferred before disposal
            // return without touching the renderer.
            _entity = null;
            _renderer = null;
        }

        /// <summary>
        /// Each property of the given surface config routes to HandleSurfaceChanged, which resends
        /// the whole config rather than the single changed value. This list must match
        /// UnsubscribeSurfaceConfig entry for entry, or a handler stays attached after
        /// unsubscribing.
        /// </summary>
        private void SubscribeSurfaceConfig(SurfaceConfig cfg)
        {
            cfg.TintProperty.ValueChanged += HandleSurfaceChanged;
            cfg.GraticuleProperty.ValueChanged += HandleSurfaceChanged;
            cfg.PointerProperty.ValueChanged += HandleSurfaceChanged;
            cfg.ClippedProperty.ValueChanged += HandleSurfaceChanged;
            cfg.BoundingProperty.ValueChanged += HandleSurfaceChanged;
            cfg.VisibleProperty.ValueChanged += HandleSurfaceChanged;
            cfg.DirectionVectorProperty.ValueChanged += HandleSurfaceChanged;
            cfg.PlaneNormalProperty.ValueChanged += HandleSurfaceChanged;
            cfg.PlaneSupportProperty.ValueChanged += HandleSurfaceChanged;
            cfg.MappingProperty.ValueChanged += HandleSurfaceChanged;
            cfg.RescalingProperty.ValueChanged += HandleSurfaceChanged;
            cfg.FillingProperty.ValueChanged += HandleSurfaceChanged;
            cfg.CullingProperty.ValueChanged += HandleSurfaceChanged;
            cfg.BlendingProperty.ValueChanged += HandleSurfaceChanged;
            cfg.LightingProperty.ValueChanged += HandleSurfaceChanged;
            cfg.RenderLayerProperty.ValueChanged += HandleSurfaceChanged;
            cfg.BoundsProperty.ValueChanged += HandleSurfaceChanged;
            cfg.PlaneProjectionProperty.ValueChanged += HandleSurfaceChanged;
            cfg.OutlinedProperty.ValueChanged += HandleSurfaceChanged;
            cfg.HatchedProperty.ValueChanged += HandleSurfaceChanged;
            cfg.HatchSpacingProperty.ValueChanged += HandleSurfaceChanged;
            cfg.HatchThicknessProperty.ValueChanged += HandleSurfaceChanged;
            cfg.BillboardProperty.ValueChanged += HandleSurfaceChanged;
            cfg.RenderIndexProperty.ValueChanged += HandleSurfaceChanged;
        }

        /// <summary>
        /// Same pattern as SubscribeSurfaceConfig, applied to the 17 wireframe properties;
        /// UnsubscribeWireframeConfig must list the same properties.
        /// </summary>
        private void SubscribeWireframeConfig(WireframeConfig cfg)
        {
            cfg.TintProperty.ValueChanged += HandleWireframeChanged;
            cfg.ThicknessProperty.ValueChanged += HandleWireframeChanged;
            cfg.DashLengthProperty.ValueChanged += HandleWireframeChanged;
            cfg.ClippedProperty.ValueChanged += HandleWireframeChanged;
            cfg.DashedProperty.ValueChanged += HandleWireframeChanged;
            cfg.BoundingProperty.ValueChanged += HandleWireframeChanged;
            cfg.VisibleProperty.ValueChanged += HandleWireframeChanged;
            cfg.DirectionVectorProperty.ValueChanged += HandleWireframeChanged;
            cfg.PlaneNormalProperty.ValueChanged += HandleWireframeChanged;
            cfg.PlaneSupportProperty.ValueChanged += HandleWireframeChanged;
            cfg.MappingProperty.ValueChanged += HandleWireframeChanged;
            cfg.BlendingProperty.ValueChanged += HandleWireframeChanged;
            cfg.BoundsProperty.ValueChanged += HandleWireframeChanged;
            cfg.RenderLayerProperty.ValueChanged += HandleWireframeChanged;
            cfg.OutlinedProperty.ValueChanged += HandleWireframeChanged;
            cfg.BillboardProperty.ValueChanged += HandleWireframeChanged;
            cfg.RenderIndexProperty.ValueChanged += HandleWireframeChanged;
        }

        /// <summary>
        /// Removes the handlers added by SubscribeSurfaceConfig; each -= removes one delegate, so a
        /// config subscribed twice would still keep one handler.
        /// </summary>
        private void UnsubscribeSurfaceConfig(SurfaceConfig cfg)
        {
            cfg.TintProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.GraticuleProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.PointerProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.ClippedProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.BoundingProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.VisibleProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.DirectionVectorProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.PlaneNormalProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.PlaneSupportProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.MappingProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.RescalingProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.FillingProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.CullingProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.BlendingProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.LightingProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.RenderLayerProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.BoundsProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.PlaneProjectionProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.OutlinedProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.HatchedProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.HatchSpacingProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.HatchThicknessProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.BillboardProperty.ValueChanged -= HandleSurfaceChanged;
            cfg.RenderIndexProperty.ValueChanged -= HandleSurfaceChanged;
        }

        /// <summary>
        /// Mirror of SubscribeWireframeConfig; a property added there needs its removal added here.
        /// </summary>
        private void UnsubscribeWireframeConfig(WireframeConfig cfg)
        {
            cfg.TintProperty.ValueChanged -= HandleWireframeChanged;
            cfg.ThicknessProperty.ValueChanged -= HandleWireframeChanged;
            cfg.DashLengthProperty.ValueChanged -= HandleWireframeChanged;
            cfg.ClippedProperty.ValueChanged -= HandleWireframeChanged;
            cfg.DashedProperty.ValueChanged -= HandleWireframeChanged;
            cfg.BoundingProperty.ValueChanged -= HandleWireframeChanged;
            cfg.VisibleProperty.ValueChanged -= HandleWireframeChanged;
            cfg.DirectionVectorProperty.ValueChanged -= HandleWireframeChanged;
            cfg.PlaneNormalProperty.ValueChanged -= HandleWireframeChanged;
            cfg.PlaneSupportProperty.ValueChanged -= HandleWireframeChanged;
            cfg.MappingProperty.ValueChanged -= HandleWireframeChanged;
            cfg.BlendingProperty.ValueChanged -= HandleWireframeChanged;
            cfg.BoundsProperty.ValueChanged -= HandleWireframeChanged;
            cfg.RenderLayerProperty.ValueChanged -= HandleWireframeChanged;
            cfg.OutlinedProperty.ValueChanged -= HandleWireframeChanged;
            cfg.BillboardProperty.ValueChanged -= HandleWireframeChanged;
            cfg.RenderIndexProperty.ValueChanged -= HandleWireframeChanged;
        }

        /// <summary>
        /// Attaches all event handlers.
        /// </summary>
        private void SubscribeEvents()
        {
            // Block changes carry a single block index and mesh, so only that block is replaced on
            // the renderer.
            Entity.Mesh.OnBlockDataChanged += HandleBlockDataChanged;
            Entity.Transform.MatrixProperty.ValueChanged += HandleTransformChanged;
            View.ModeProperty.ValueChanged += HandleViewModeChanged;

            // Only the configs of the current mode are observed; configs of other modes can change
            // without reaching the renderer until the view switches to them.
            SubscribeSurfaceConfig(Entity.GetSurfaceConfig(View.Mode));
            SubscribeWireframeConfig(Entity.GetWireframeConfig(View.Mode));
            // Recorded so UnsubscribeEvents detaches from the same config objects even if
            // View.Mode has changed since.
            _subscribedMode = View.Mode;
        }

        /// <summary>
        /// Detaches all event handlers.
        /// </summary>
        private void UnsubscribeEvents()
        {
            // These removals mirror the three source subscriptions made in SubscribeEvents, so
            // each += made there is undone.
            Entity.Mesh.OnBlockDataChanged -= HandleBlockDataChanged;
            Entity.Transform.MatrixProperty.ValueChanged -= HandleTransformChanged;
            View.ModeProperty.ValueChanged -= HandleViewModeChanged;

            // The mode last subscribed to is used rather than View.Mode, so a deferred mode change
            // not yet handled still has its handlers removed from the older mode's configs.
            UnsubscribeSurfaceConfig(Entity.GetSurfaceConfig(_subscribedMode));
            UnsubscribeWireframeConfig(Entity.GetWireframeConfig(_subscribedMode));
        }

        /// <summary>
        /// Handles the <see cref="WorkspaceView.ModeProperty"/> change for the observed <see cref="View"/>
        /// and updates the related <see cref="SurfaceConfig"/> accordingly.
        /// </summary>
        private void HandleViewModeChanged(object sender, ValueChangedArgs<UInt64> e)
        {
            // When data events are not synchronous, Defer receives this same method with the
            // original sender and arguments and the handler returns. The whole handler, including
            // this check, runs again when the deferred call is made.
            if (!Application.Instance.DataEvents.Synchronous)
            {
                Application.Instance.DataEvents.Defer<ValueChangedArgs<ulong>>(HandleViewModeChanged, sender, e);
                return;
            }
            // Guards deferred calls that arrive after Dispose has cleared _entity.
            if (_entity == null) return;

            // The mode property carries UInt64 values, so both values are cast back to ViewMode to
            // look up the configs.
            ViewMode previousViewMode = (ViewMode) e.PreviousValue;
            ViewMode currentViewMode = (ViewMode) e.CurrentValue;

            SurfaceConfig previousSurfaceConfig = Entity.GetSurfaceConfig(previousViewMode);
            WireframeConfig previousWireframeConfig = Entity.GetWireframeConfig(previousViewMode);
            // Unsubscribing comes before subscribing. If the previous and current mode values are
            // both 2, the -= then += leaves exactly one handler per property, instead of removing
            // the one just added.
            UnsubscribeSurfaceConfig(previousSurfaceConfig);
            UnsubscribeWireframeConfig(previousWireframeConfig);

            SurfaceConfig currentSurfaceConfig = Entity.GetSurfaceConfig(currentViewMode);
            WireframeConfig currentWireframeConfig = Entity.GetWireframeConfig(currentViewMode);
            SubscribeSurfaceConfig(currentSurfaceConfig);
            SubscribeWireframeConfig(currentWireframeConfig);
            // Keeps _subscribedMode equal to the mode whose configs now carry handlers, which
            // UnsubscribeEvents relies on.
            _subscribedMode = currentViewMode;

            // The new mode can select different config objects, so both configs are sent in full
            // even though none of their properties changed.
            Renderer.SetSurfaceConfig(currentSurfaceConfig);
            Renderer.SetWireframeConfig(currentWireframeConfig);
        }

        /// <summary>
        /// Handles the <see cref="CompositeMeshEntity.Mesh"/>.<see cref="RenderMesh.OnBlockDataChanged"/> event.
        /// </summary>
        private void HandleBlockDataChanged(object sender, BlockDataChangedArgs e)
        {
            // Same deferral and disposal guards as HandleViewModeChanged.
            if (!Application.Instance.DataEvents.Synchronous)
            {
                Application.Instance.DataEvents.Defer<BlockDataChangedArgs>(HandleBlockDataChanged, sender, e);
                return;
            }
            if (_entity == null) return;

            // Uses the index and mesh from the event arguments, so each block change updates only
            // that slot of the composite.
            _renderer.Update(e.BlockIndex, e.BlockMesh);
        }

        /// <summary>
        /// Handles the <see cref="WorkspaceEntity.Transform"/>.<see cref="Transform.MatrixProperty"/> event.
        /// </summary>
        private void HandleTransformChanged(object sender, ValueChangedArgs<Real4x4> e)
        {
            // Deferral here queues the matrix event itself, but the value sent later is read
            // afresh below.
            if (!Application.Instance.DataEvents.Synchronous)
            {
                Application.Instance.DataEvents.Defer<ValueChangedArgs<Real4x4>>(HandleTransformChanged, sender, e);
                return;
            }
            if (_entity == null) return;

            // Reads the entity's current matrix rather than the value in the event, so a deferred
            // call sends whatever matrix the transform holds when it finally runs.
            Renderer.SetModelMatrix(Entity.Transform.Matrix);
        }

        /// <summary>
        /// Handles surface property changes and updates the renderer.
        /// </summary>
        private void HandleSurfaceChanged(object sender, EventArgs e)
        {
            // Any of the 24 surface properties lands here with plain EventArgs, so no detail of
            // which property changed is available.
            if (!Application.Instance.DataEvents.Synchronous)
            {
                Application.Instance.DataEvents.Defer<EventArgs>(HandleSurfaceChanged, sender, e);
                return;
            }
            if (_entity == null) return;

            // The sender is ignored: the config for the view's current mode is looked up and sent
            // in full, so every observed property produces the same native call.
            Renderer.SetSurfaceConfig(Entity.GetSurfaceConfig(View.Mode));
        }

        /// <summary>
        /// Handles wireframe property changes and updates the renderer.
        /// </summary>
        private void HandleWireframeChanged(object sender, EventArgs e)
        {
            if (!Application.Instance.DataEvents.Synchronous)
            {
                Application.Instance.DataEvents.Defer<EventArgs>(HandleWireframeChanged, sender, e);
                return;
            }
            if (_entity == null) return;

            // As with surfaces, any of the 17 wireframe properties resends the current mode's
            // whole wireframe config.
            Renderer.SetWireframeConfig(Entity.GetWireframeConfig(View.Mode));
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public CompositeEntityObserver(WorkspaceView view, CompositeMeshEntity entity, CompositeEntityRenderer renderer)
        {
            // The fields are set first because the Entity, View and Renderer properties used below
            // read them.
            _entity = entity;
            _renderer = renderer;
            _view = view;

            // Indices run from 0 to BlockCount - 1, so a mesh with 3 blocks sends Update for 0, 1
            // and 2, and an empty mesh sends none.
            for (ulong i = 0; i < entity.Mesh.BlockCount; ++i)
            {
                renderer.Update(i, entity.Mesh[i]);
            }

            // The renderer is brought fully up to date before SubscribeEvents, so later events
            // only need to send changes on top of this state.
            Renderer.SetModelMatrix(Entity.Transform.Matrix);
            Renderer.SetSurfaceConfig(Entity.GetSurfaceConfig(View.Mode));
            Renderer.SetWireframeConfig(Entity.GetWireframeConfig(View.Mode));

            // Subscribing last also records _subscribedMode from View.Mode, matching the configs
            // sent just above.
            SubscribeEvents();
        }

        #endregion
    }
}
