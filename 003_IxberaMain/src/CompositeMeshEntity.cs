/*
 * Workspace entity that owns a composite mesh built from world bounds and a grid resolution,
 * together with surface and wireframe settings for each view mode. The settings are cached in two
 * dictionaries keyed by ViewMode and created the first time each mode is requested. The Custom
 * entries are built up front and also exposed through PropertyEntity features marked Mutable =
 * false, so the features and the dictionaries share the same objects.
 */
using System.Collections.Generic;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;

namespace Ixbera.Main
{
    /// <summary>
    /// Representation of 3D voxel data, the discrete form of entity.
    /// </summary>
    public class CompositeMeshEntity : WorkspaceEntity
    {
        /// <summary>
        /// Created once by the application's DataProvider in the constructor; Mesh returns this
        /// same instance.
        /// </summary>
        private readonly ICompositeMesh _mesh;

        public ICompositeMesh Mesh => _mesh;

        /// <summary>
        /// Caches keyed by ViewMode; nothing here removes entries, so each mode keeps one config
        /// object for the entity's lifetime.
        /// </summary>
        private Dictionary<ViewMode, SurfaceConfig> SurfaceConfigs { get; }
        private Dictionary<ViewMode, WireframeConfig> WireframeConfigs { get; }

        /// <summary>
        /// The as cast yields null if the property's Value holds anything other than a
        /// SurfaceConfig.
        /// </summary>
        public SurfaceConfig CustomSurfaceConfig =>
            CustomSurfaceConfigProperty.Value as SurfaceConfig;

        public WireframeConfig CustomWireframeConfig =>
            CustomWireframeConfigProperty.Value as WireframeConfig;

        public PropertyEntity CustomSurfaceConfigProperty { get; }
        public PropertyEntity CustomWireframeConfigProperty { get; }

        /// <summary>
        /// Returns the cached config for viewMode, creating and storing a default one on first use,
        /// so repeated calls return the same object and callers edit settings in place; for
        /// ViewMode.Custom it is the object held by CustomSurfaceConfigProperty.
        /// </summary>
        public SurfaceConfig GetSurfaceConfig(ViewMode viewMode)
        {
            SurfaceConfig config = null;
            if (!SurfaceConfigs.TryGetValue(viewMode, out config))
            {
                config = new SurfaceConfig();
                SurfaceConfigs[viewMode] = config;
            }

            return config;
        }

        /// <summary>
        /// Uses the same lazy creation for wireframe settings; ViewMode.Custom returns the object
        /// held by CustomWireframeConfigProperty.
        /// </summary>
        public WireframeConfig GetWireframeConfig(ViewMode viewMode)
        {
            WireframeConfig config = null;
            if (!WireframeConfigs.TryGetValue(viewMode, out config))
            {
                config = new WireframeConfig();
                WireframeConfigs[viewMode] = config;
            }

            return config;
        }

        public CompositeMeshEntity(AlignedBox worldBounds, Natural3 gridResolution) : base()
        {
            // Properties
            _mesh = Application.Instance.DataProvider.CreateCompositeMesh(worldBounds, gridResolution);
            // Feature
            SurfaceConfigs = new Dictionary<ViewMode, SurfaceConfig>();
            WireframeConfigs = new Dictionary<ViewMode, WireframeConfig>();
            // The Custom entries must exist before the properties are built, because the
            // properties take these exact instances as their values.
            SurfaceConfigs[ViewMode.Custom] = new SurfaceConfig();
            WireframeConfigs[ViewMode.Custom] = new WireframeConfig();

            CustomSurfaceConfigProperty = new PropertyEntity()
            {
                Caption = nameof(CustomSurfaceConfig),
                Value = SurfaceConfigs[ViewMode.Custom],
                Mutable = false
            };

            CustomWireframeConfigProperty = new PropertyEntity()
            {
                Caption = nameof(CustomWireframeConfig),
                Value = WireframeConfigs[ViewMode.Custom],
                Mutable = false
            };


            this.AddFeature(CustomSurfaceConfigProperty);
            this.AddFeature(CustomWireframeConfigProperty);
        }
    }
}
