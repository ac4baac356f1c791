/*
 * Keeps one engine renderer in step with a renderable entity shown in a viewport. The constructor
 * builds and registers the renderer from the entity's current mesh, then attaches handlers to the
 * entity's mesh, transform and visibility, to the view's mode, and to each listed property of the
 * surface and wireframe configs for the current mode. Each handler re-queues itself through the
 * data-event deferral when events are not synchronous, and only touches the renderer on the
 * synchronous pass. A mesh replacement rebuilds the renderer, a mode change moves config
 * subscriptions to the new mode, and other changes re-send only the affected setting. Dispose
 * detaches everything and removes the renderer and mesh from the viewport and mesh manager.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data;
using Ixbera.Base.Math;
using Ixbera.Main;
using Ixbera.Main.Engine;

using ClippingEntity = Ixbera.Main.Engine.ClippingEntity;
using IRenderMesh = Ixbera.Main.Data.IRenderMesh;

namespace Ixbera.Interop.Engine;

/*/-------------------------------------------------------------------*/
/// <summary>
/// Module for synchronizing a <see cref="RenderableEntity"/> with the
/// corresponding <see cref="WorkspaceView"/>. This class is responsible for
/// initializing a <see cref="ModelEntityRenderer"/>; it subscribes
/// to and listens for events that indicate changes to the state of the
/// <see cref="RenderableEntity"/>. Changes are propagated to the
/// <see cref="ModelEntityRenderer"/> accordingly.
/// </summary>
/*/-------------------------------------------------------------------*/
internal sealed class ModelEntityObserver : IDisposable
{
    #region Fields /////////////////////////////////////////////////////

    private readonly RenderableEntity _entity;
    private readonly WorkspaceView _view;
    private readonly MeshManager _meshManager;
    private readonly Viewport _viewport;
    private readonly RenderSystem _renderSystem;
    /// <summary>
    /// The mesh this observer added to the mesh manager and listens to. It is kept apart from
    /// Entity.Mesh because, once the entity's mesh property changes, Entity.Mesh already returns
    /// the replacement, while this field still holds the old instance that must be detached and
    /// removed.
    /// </summary>
    private IRenderMesh _mesh;
    /// <summary>
    /// Stays null while the entity has no mesh, which is why every handler reaches the renderer
    /// through a null check or a null-conditional call.
    /// </summary>
    private ModelEntityRenderer _renderer;
    /// <summary>
    /// The mode whose surface and wireframe configs currently carry this observer's handlers. It is
    /// set in SubscribeEvents and HandleViewModeChanged and read by UnsubscribeEvents.
    /// </summary>
    private ViewMode _subscribedMode;
    /// <summary>
    /// Set at the start of Dispose and checked only by HandleViewModeChanged.
    /// </summary>
    private bool _disposed;

    #endregion

    #region Properties /////////////////////////////////////////////////

    public RenderableEntity Entity => _entity;

    private IRenderMesh Mesh
    {
        get => _mesh;
        set => _mesh = value;
    }
    
    private ModelEntityRenderer Renderer
    {
        get => _renderer;
        set => _renderer = value;
    }

    private WorkspaceView View => _view;

    private MeshManager MeshManager => _meshManager;

    private Viewport Viewport => _viewport;

    private RenderSystem RenderSystem => _renderSystem;

    #endregion

    #region Construction & Destruction /////////////////////////////////

    /// <summary>
    /// InitializeRenderer runs before SubscribeEvents, so the renderer is fully configured from the
    /// current state before any change can reach a handler. The mesh data subscription is made
    /// inside InitializeRenderer, not in SubscribeEvents.
    /// </summary>
    public ModelEntityObserver(WorkspaceView view,
                               RenderableEntity entity,
                               MeshManager meshManager,
                               Viewport viewport,
                               RenderSystem renderSystem)
    {
        _entity = entity;
        _view = view;
        _meshManager = meshManager;
        _viewport = viewport;
        _renderSystem = renderSystem;

        InitializeRenderer();
        SubscribeEvents();
    }
    
    public void Dispose()
    {
        _disposed = true;
        UnsubscribeEvents();
        // The renderer is removed from the viewport through the same registry it was added to,
        // which is the clipping registry for clipping entities and the ordinary one for others. It
        // is then nulled, so deferred calls that go through the renderer find nothing to update.
        if (Renderer != null)
        { 
            if (Entity is ClippingEntity clippingEntity)
                Viewport.RemoveClippingEntity(clippingEntity.Id);
            else
                Viewport.RemoveEntity(Entity.Id);

            Renderer = null;
        }
        // This releases the mesh this observer added to the manager. Its OnDataChanged handler was
        // already detached by UnsubscribeEvents.
        if (Mesh != null)
        {
            MeshManager.RemoveMesh(Mesh);
        }
    }

    #endregion
    
    #region Other //////////////////////////////////////////////////////

    /// <summary>
    /// Tears down any existing renderer and mesh, then builds both again from Entity.Mesh. It also
    /// serves as the whole response to a mesh replacement. When Entity.Mesh is null, Renderer and
    /// Mesh stay null and the entity is left out of the viewport.
    /// </summary>
    private void InitializeRenderer()
    {
        if (Renderer != null)
        {
            if (Entity is ClippingEntity clippingEntity)
                Viewport.RemoveClippingEntity(clippingEntity.Id);
            else
                Viewport.RemoveEntity(Entity.Id);

            Renderer = null;
        }
        if (Mesh != null)
        {
            // The handler is detached before removal, so later data changes on the replaced mesh
            // no longer reach this observer.
            Mesh.OnDataChanged -= HandleMeshDataChanged;
            MeshManager.RemoveMesh(Mesh);
            Mesh = null;
        }
        if (Entity.Mesh != null)
        {
            Mesh = Entity.Mesh;
            Mesh.OnDataChanged += HandleMeshDataChanged;

            var singularMesh = MeshManager.AddMesh(Entity.Mesh);

            // The renderer is created from the object that AddMesh returns, but Update is given
            // the entity's own mesh.
            Renderer = RenderSystem.CreateRenderer(singularMesh);
            Renderer.Update(Entity.Mesh);
            // The transform and the current mode's configs are applied, with the entity's
            // visibility passed alongside each config, before the renderer is registered with the
            // viewport below.
            Renderer.SetModelMatrix(Entity.Transform.Matrix);
            Renderer.SetSurfaceConfig(
                Entity.GetSurfaceConfig(View.Mode), Entity.Visible);
            Renderer.SetWireframeConfig(
                Entity.GetWireframeConfig(View.Mode), Entity.Visible);

            if (Entity is ClippingEntity clippingEntity)
                Viewport.AddClippingEntity(clippingEntity.Id, Renderer);
            else
                Viewport.AddRenderer(Entity.Id, Renderer);
        }
    }

    /// <summary>
    /// Any change to one of these properties re-sends the whole surface config. This list must
    /// match UnsubscribeSurfaceConfig entry for entry, or a property left out there keeps its
    /// handler after a mode change or Dispose.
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
    /// Covers a smaller set of properties than the surface config does. It must stay mirrored by
    /// UnsubscribeWireframeConfig.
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
    /// Removes exactly the handlers that SubscribeSurfaceConfig attached.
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
    /// Removes exactly the handlers that SubscribeWireframeConfig attached.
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

    private void SubscribeEvents()
    {
        Entity.MeshProperty.ValueChanged += HandleMeshChanged;
        Entity.Transform.MatrixProperty.ValueChanged += HandleTransformChanged;
        Entity.VisibleProperty.ValueChanged += HandleVisibleChanged;
        View.ModeProperty.ValueChanged += HandleViewModeChanged;
        SubscribeSurfaceConfig(Entity.GetSurfaceConfig(View.Mode));
        SubscribeWireframeConfig(Entity.GetWireframeConfig(View.Mode));
        // Records the mode whose configs were just subscribed, so that UnsubscribeEvents can
        // detach from that same pair.
        _subscribedMode = View.Mode;
    }

    private void UnsubscribeEvents()
    {
        // Mesh is null when the entity had no mesh at the last rebuild, so there is nothing to
        // detach.
        if(Mesh != null) Mesh.OnDataChanged -= HandleMeshDataChanged;
        Entity.MeshProperty.ValueChanged -= HandleMeshChanged;
        Entity.Transform.MatrixProperty.ValueChanged -= HandleTransformChanged;
        Entity.VisibleProperty.ValueChanged -= HandleVisibleChanged;
        View.ModeProperty.ValueChanged -= HandleViewModeChanged;
        // The mode last subscribed to is used rather than View.Mode, so a deferred mode change
        // not yet handled still has its handlers removed from the older mode's configs.
        UnsubscribeSurfaceConfig(Entity.GetSurfaceConfig(_subscribedMode));
        UnsubscribeWireframeConfig(Entity.GetWireframeConfig(_subscribedMode));
    }
    
    private void HandleViewModeChanged(object sender,
        ValueChangedArgs<ulong> e)
    {
        // When deferred, the original sender and arguments are queued, so the later call still
        // sees the old and new modes carried by this event.
        if (!Application.Instance.DataEvents.Synchronous)
        {
            Application.Instance.DataEvents.Defer<
                ValueChangedArgs<UInt64>>(
                HandleViewModeChanged, sender, e);
            return;
        }
        // A mode change deferred before Dispose attaches nothing to the new configs.
        if (_disposed) return;
        
        // The event carries ulong values, which are converted to ViewMode through Int64.
        var oldMode = (ViewMode)(Int64)e.PreviousValue;
        var newMode = (ViewMode)(Int64)e.CurrentValue;
        var oldSurfaceCfg = Entity.GetSurfaceConfig(oldMode);
        var oldWireframeCfg = Entity.GetWireframeConfig(oldMode);
        var newSurfaceCfg = Entity.GetSurfaceConfig(newMode);
        var newWireframeCfg = Entity.GetWireframeConfig(newMode);
        
        // The old configs come from the event's previous value. The subscriptions move from those
        // configs to the new mode's configs.
        UnsubscribeSurfaceConfig(oldSurfaceCfg);
        UnsubscribeWireframeConfig(oldWireframeCfg);
        SubscribeSurfaceConfig(newSurfaceCfg);
        SubscribeWireframeConfig(newWireframeCfg);
        _subscribedMode = newMode;
        // The renderer still holds the old mode's configs, so the new ones are pushed immediately
        // instead of waiting for a property change.
        Renderer?.SetSurfaceConfig(newSurfaceCfg, Entity.Visible);
        Renderer?.SetWireframeConfig(newWireframeCfg, Entity.Visible);
    }

    /// <summary>
    /// The event arguments are ignored. The rebuild reads Entity.Mesh when it runs, so a deferred
    /// call uses whatever mesh is current at that time.
    /// </summary>
    private void HandleMeshChanged(object sender, ValueChangedArgs<IEntity> e)
    {
        if (!Application.Instance.DataEvents.Synchronous)
        {
            Application.Instance.DataEvents.Defer<
                ValueChangedArgs<IEntity>>(
                HandleMeshChanged, sender, e);
            return;
        }
        InitializeRenderer();
    }
    
    private void HandleMeshDataChanged(object sender)
    {
        if (!Application.Instance.DataEvents.Synchronous)
        {
            // This event passes only a sender, so the deferred call wraps the handler in a lambda
            // that drops the argument slot, which is queued as null.
            Application.Instance.DataEvents.Defer<object>((s, e) => HandleMeshDataChanged(s), sender, null);
            return;
        }
        // Update reads from Mesh, the instance this observer is subscribed to. It matches
        // Entity.Mesh until a mesh replacement has been handled.
        if (Renderer != null && Mesh != null)
        {
            Renderer.Update(Mesh);
        }
    }
    
    private void HandleVisibleChanged(object sender, ValueChangedArgs<Logical> e)
    {
        if (!Application.Instance.DataEvents.Synchronous)
        {
            Application.Instance.DataEvents.Defer<
                ValueChangedArgs<Logical>>(
                HandleVisibleChanged, sender, e);
            return;
        }
        // Visibility is passed together with both configs, so both are re-sent with the current
        // mode's configs.
        Renderer?.SetSurfaceConfig(Entity.GetSurfaceConfig(View.Mode), Entity.Visible);
        Renderer?.SetWireframeConfig(Entity.GetWireframeConfig(View.Mode), Entity.Visible);
    }
    
    private void HandleTransformChanged(object sender, ValueChangedArgs<Real4x4> e)
    {
        if (!Application.Instance.DataEvents.Synchronous)
        {
            Application.Instance.DataEvents.Defer<
                ValueChangedArgs<Real4x4>>(
                HandleTransformChanged, sender, e);
            return;
        }
        // The matrix is read from the entity when the handler runs, not taken from the event, so a
        // deferred call applies the latest transform.
        Renderer?.SetModelMatrix(Entity.Transform.Matrix);
    }

    private void HandleSurfaceChanged(object sender, EventArgs e)
    {
        if (!Application.Instance.DataEvents.Synchronous)
        {
            Application.Instance.DataEvents.Defer<EventArgs>(
                HandleSurfaceChanged, sender, e);
            return;
        }
        // Any single surface property change re-sends the full config for the view mode current at
        // handling time.
        Renderer?.SetSurfaceConfig(Entity.GetSurfaceConfig(View.Mode), Entity.Visible);
    }
    
    private void HandleWireframeChanged(object sender, EventArgs e)
    {
        if (!Application.Instance.DataEvents.Synchronous)
        {
            Application.Instance.DataEvents.Defer<EventArgs>(
                HandleWireframeChanged, sender, e);
            return;
        }
        // Any single wireframe property change re-sends the full wireframe config for the current
        // view mode, along with the entity's visibility.
        Renderer?.SetWireframeConfig(Entity.GetWireframeConfig(View.Mode), Entity.Visible);
    }
    
    #endregion
}
